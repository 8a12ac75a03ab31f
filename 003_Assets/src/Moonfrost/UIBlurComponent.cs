/*
 * Requests a blur when enabled and releases it when disabled, each step governed by its serialized
 * flag.
 */
using UnityEngine;

namespace Moonfrost
{
    /// <summary>
    /// Wrapper over the UIBlurUtility class for easier design.
    /// </summary>
    public class UIBlurComponent : MonoBehaviour
    {
        [SerializeField]
        private bool _blurOnEnable = true;
        [SerializeField]
        private bool _unblurOnDisable = true;
        private UIBlurUtility _blurUtility;

        private void OnEnable()
        {
            // A fresh utility, with its request count at zero, is made on every enable. The
            // following disable uses that same instance, which returns the count to zero.
            _blurUtility = new UIBlurUtility();
            if (_blurOnEnable)
            {
                _blurUtility.SetBlur(true);
            }
        }

        private void OnDisable()
        {
            if (_unblurOnDisable)
            {
                _blurUtility.SetBlur(false);
            }
        }
    }
}
