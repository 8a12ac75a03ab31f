/*
 * Base for debug UI. On Start it deactivates its GameObject in non-debug builds unless
 * _autoDisableNonDebug is off. Otherwise it runs the OnStart hook for subclasses.
 */
using UnityEngine;

namespace Moonfrost.DebugUtils
{
    public class DebugUIElement : MonoBehaviour
    {
        [SerializeField] private bool _autoDisableNonDebug = true;
        private void Start()
        {
            if (_autoDisableNonDebug && !Debug.isDebugBuild)
                gameObject.SetActive(false);
            else
                OnStart();
        }

        protected virtual void OnStart()
        {
        }
    }
}
