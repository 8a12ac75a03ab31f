/*
 * Lets the first contextual hotkey press the attached button: while enabled it listens on the UI
 * input map and invokes the button's click event on each key action.
 */
using Moonfrost.Input;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.Components
{
    [RequireComponent(typeof(Button))]
    public class UIButtonContext1Hotkey : MonoBehaviour
    {
        [SerializeField] private Button _button;

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable ties the hotkey to this object being
        /// active.
        /// </summary>
        private void OnEnable()
        {
            UIInputMapCallbacks uiMap = ServiceLocator.Active.Get<InputManager>()?.UIInputMap;
            if (uiMap != null)
            {
                // Ensures no double registration of the callback
                uiMap.OnContextualKey1Action -= OnInputPerformed;

                uiMap.OnContextualKey1Action += OnInputPerformed;
            }
        }

        private void OnDisable()
        {
            UIInputMapCallbacks uiMap = ServiceLocator.Active.Get<InputManager>()?.UIInputMap;
            if (uiMap != null)
            {
                uiMap.OnContextualKey1Action -= OnInputPerformed;
            }
        }

        private void OnInputPerformed()
        {
            if (_button != null)
            {
                _button.onClick.Invoke();
            }
        }

        private void Reset()
        {
            // Unity calls Reset in the editor when the component is added or reset; this fills the
            // button from the same object.
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }
        }
    }
}
