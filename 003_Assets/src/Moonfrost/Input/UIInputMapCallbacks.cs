/*
 * Turns the UI action map's callbacks into plain events. Button events fire once, on the press's
 * start phase, and every pointer position reading is passed on. Events begin with empty handlers,
 * so they can be invoked without null checks.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using static MoonfrostInputScheme;

namespace Moonfrost.Input
{
    public class UIInputMapCallbacks : IUIActions
    {
        public event Action OnBackButtonAction = () => { };
        public event Action OnToggleBuildModeAction = () => { };
        public event Action OnOpenInventoryAction = () => { };
        public event Action OnContextualKey1Action = () => { };
        public event Action<Vector2> OnPointAction = (pointerPos) => { };

        /// <summary>
        /// Public so other code can raise the same back event the Back action does.
        /// </summary>
        public void OnUIBackButton()
        {
            OnBackButtonAction.Invoke();
        }

        public void OnBack(InputAction.CallbackContext context)
        {
            if (context.started)
            {
                OnUIBackButton();
            }
        }

        public void OnToggleBuildMode(InputAction.CallbackContext context)
        {
            if (context.started)
            {
                OnToggleBuildModeAction.Invoke();
            }
        }

        public void OnOpenInventory(InputAction.CallbackContext context)
        {
            if (context.started)
            {
                OnOpenInventoryAction.Invoke();
            }
        }

        public void OnContextualKey1(InputAction.CallbackContext context)
        {
            if (context.started)
            {
                OnContextualKey1Action.Invoke();
            }
        }

        public void OnPoint(InputAction.CallbackContext context)
        {
            // Passes on the reading from every callback, whatever its phase.
            OnPointAction.Invoke(context.ReadValue<Vector2>());
        }
    }
}
