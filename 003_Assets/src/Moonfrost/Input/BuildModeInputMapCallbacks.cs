/*
 * Turns Unity Input System callbacks for build mode into plain C# events that gameplay code can
 * subscribe to. Each handler reads its context and decides whether to raise its event. Some
 * handlers fire only in the Started phase and others only in Performed. Click, zoom and press
 * first ask InputManager whether the pointer is over UI and drop the input if so. Move and point
 * forward every callback unfiltered.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using static MoonfrostInputScheme;

namespace Moonfrost.Input
{
    public class BuildModeInputMapCallbacks : IBuildModeActions
    {
        /// <summary>
        /// Every event starts with an empty handler, so the Invoke calls below work even when
        /// nothing has subscribed.
        /// </summary>
        public event Action OnMouseClickAction = () => { };

        public event Action<Vector2> OnMoveAction = (rightUp) => { };

        public event Action<int> OnChangeZoom = (direction) => { };

        public event Action OnRotateItemAction = () => { };

        public event Action OnCancelAction = () => { };
        public event Action OnDeleteAction = () => { };
        public event Action OnMousePressAction = () => { };
        public event Action OnMouseReleaseAction = () => { };
        public event Action<int> OnHeightChangeAction = (direction) => { };
        public event Action<Vector2> OnPointAction = (pointerPos) => { };

        public void OnCancel(InputAction.CallbackContext context)
        {
            if (context.phase == InputActionPhase.Started)
            {
                OnCancelAction.Invoke();
            }
        }

        public void OnMouseClick(InputAction.CallbackContext context)
        {
            // The UI check runs before the phase test, so a click over UI is dropped in every
            // phase.
            if (InputManager.IsPointerBlockedByUI(context))
            {
                return;
            }

            if (context.phase == InputActionPhase.Started)
            {
                OnMouseClickAction.Invoke();
            }
        }

        public void OnMove(InputAction.CallbackContext context)
        {
            // There is no phase filter here, so listeners also receive the value read during the
            // canceled callback.
            OnMoveAction.Invoke(context.ReadValue<Vector2>());
        }

        public void OnRotateItem(InputAction.CallbackContext context)
        {
            if (context.started)
            {
                OnRotateItemAction.Invoke();
            }
        }

        public void OnZoom(InputAction.CallbackContext context)
        {
            if (InputManager.IsPointerBlockedByUI(context))
            {
                return;
            }

            if (context.phase == InputActionPhase.Performed)
            {
                // The float axis is rounded to a whole step, for example 1.0 gives 1, -1.0 gives
                // -1 and 0.4 gives 0, so a small value can raise the event with 0.
                OnChangeZoom.Invoke(Mathf.RoundToInt(context.ReadValue<float>()));
            }
        }

        public void OnDelete(InputAction.CallbackContext context)
        {
            if (context.phase == InputActionPhase.Started)
            {
                OnDeleteAction.Invoke();
            }
        }

        public void OnMousePress(InputAction.CallbackContext context)
        {
            if (context.phase == InputActionPhase.Performed)
            {
                // Unlike the click handler, the phase is tested first, so the UI query runs only
                // for Performed callbacks.
                if (InputManager.IsPointerBlockedByUI(context))
                {
                    return;
                }
                OnMousePressAction.Invoke();
            }
        }

        public void OnMouseRelease(InputAction.CallbackContext context)
        {
            if (context.phase == InputActionPhase.Performed)
            {
                // Release has no UI check, so a press that began off the UI still gets its release
                // when the pointer ends over the UI.
                OnMouseReleaseAction.Invoke();
            }
        }

        public void OnHeightChange(InputAction.CallbackContext context)
        {
            if (context.phase == InputActionPhase.Performed)
            {
                OnHeightChangeAction?.Invoke(Mathf.RoundToInt(context.ReadValue<float>()));
            }
        }

        public void OnPoint(InputAction.CallbackContext context)
        {
            // Pointer position is forwarded on every callback, with no phase or UI filtering.
            OnPointAction?.Invoke(context.ReadValue<Vector2>());
        }
    }
}
