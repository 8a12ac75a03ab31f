/*
 * Shows a spinner, with an optional blackout behind it, and rotates it by one degree per frame
 * until it is stopped.
 */
using System.Collections;
using UnityEngine;

namespace Moonfrost.UI.Screens.StartScreen
{
    public class LoadingIcon : MonoBehaviour
    {
        [SerializeField] private GameObject _loadingBlackout;
        [SerializeField] private RectTransform _loadingObject;

        private Coroutine _loadingAnimation;

        public void StartLoading()
        {
            if(_loadingBlackout != null)
            {
                _loadingBlackout.SetActive(true);
            }
            _loadingObject.gameObject.SetActive(true);
            _loadingAnimation = StartCoroutine(LoadingAnimation());
        }

        /// <summary>
        /// Can be called before StartLoading: a null handle is skipped and the objects are simply
        /// hidden.
        /// </summary>
        public void StopLoading()
        {
            if (_loadingAnimation != null)
            {
                StopCoroutine(_loadingAnimation);
            }
            _loadingObject.gameObject.SetActive(false);

            if (_loadingBlackout != null)
            {
                _loadingBlackout.SetActive(false);
            }
        }

        /// <summary>
        /// The rotation is per frame, not per second. At 60 frames a second the icon turns 60
        /// degrees a second, a full turn in 6 seconds.
        /// </summary>
        private IEnumerator LoadingAnimation()
        {
            while (true)
            {
                var angles = _loadingObject.localEulerAngles;
                angles.z++;
                _loadingObject.localEulerAngles = angles;
                yield return null;
            }
        }
    }
}
