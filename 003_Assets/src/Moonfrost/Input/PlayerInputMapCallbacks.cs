/*
 * Turns the Player action map's input callbacks into plain C# events. Each handler filters by
 * input phase and passes on a simpler value, such as a held flag that is true on start and false
 * on cancel. Events start with empty handlers, so they can be invoked without a null check. Hotbar
 * keys work differently: callers register actions per slot by zero-based index, and OnHotbarSlot
 * maps an action named HotbarN to slot N-1. Presses of use and click, and all zoom input, are
 * dropped while the pointer is over UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using static MoonfrostInputScheme;

namespace Moonfrost.Input
{
    public class PlayerInputMapCallbacks : IPlayerActions
    {
        public event Action<bool> OnInputStateChanged = (inputEnabled) => { };
        public event Action<Vector2> OnMoveAction = (direction) => { };
        public event Action<bool> OnSprintingAction = (held) => { };
        public event Action<bool> OnUseAction = (held) => { };
        public event Action<bool> OnInteractAction = (navigateOnFail) => { };
        public event Action<bool, bool> OnNavigateToCursor = (navigate, held) => { };
        public event Action<bool> OnUseCommandToggleAction = (isActive) => { };
        public event Action<Vector2> OnMousePositionChanged = (screenPosition) => { };
        public event Action<int> OnChangeZoom = (direction) => { };
        public event Action<int> OnChangeEquippedItem = (direction) => { };
        public event Action OnResetPlayerPositionAction = () => { };
        public event Action OnPlayerTeleportSpawnAction = () => { };

        /// <summary>
        /// Multicast actions per slot; when the last action is removed, the slot keeps its key with
        /// a null value, which OnHotbarSlot tolerates.
        /// </summary>
        private readonly Dictionary<int, Action> _hotbarSlotActions = new Dictionary<int, Action>();

        /// <summary>
        /// Adding combines with any actions already there, so one key can fire several actions.
        /// </summary>
        public void AddHotbarSlotAction(int index, Action action)
        {
            _hotbarSlotActions.TryGetValue(index, out Action current);
            _hotbarSlotActions[index] = current + action;
        }

        public void RemoveHotbarSlotAction(int index, Action action)
        {
            if (_hotbarSlotActions.TryGetValue(index, out Action current))
            {
                _hotbarSlotActions[index] = current - action;
            }
        }

        public void SetInputEnabled(bool inputEnabled)
        {
            OnInputStateChanged.Invoke(inputEnabled);
        }

        public void OnMove(InputAction.CallbackContext context)
        {
            // On cancel this sends zero, so movement stops when the input is released.
            OnMoveAction.Invoke(context.canceled ? Vector2.zero : context.ReadValue<Vector2>());
        }

        public void OnSprint(InputAction.CallbackContext context)
        {
            if (context.started || context.canceled)
            {
                OnSprintingAction.Invoke(context.started);
            }
        }

        public void OnUse(InputAction.CallbackContext context)
        {
            if (context.started || context.canceled)
            {
                // Only the press is dropped over UI; the release still goes through, so a hold
                // started off UI still gets its end.
                if (context.started && InputManager.IsPointerBlockedByUI(context))
                {
                    return;
                }
                OnUseAction.Invoke(context.started);
            }
        }

        public void OnInteract(InputAction.CallbackContext context)
        {
            if (context.started)
            {
                // A key press interacts with the navigate-on-fail flag false, unlike a pointer
                // click.
                OnInteractAction.Invoke(false);
            }
        }

        public void OnPointerClick(InputAction.CallbackContext context)
        {
            if (context.started)
            {
                if (InputManager.IsPointerBlockedByUI(context))
                {
                    return;
                }
                // Walking toward the pointer first; a click on open ground then hands over to the walk to that tile.
                OnNavigateToCursor.Invoke(true, true);
                OnInteractAction.Invoke(true);
            }
            else if (context.canceled)
            {
                // Release stops cursor navigation whether or not the press was over UI.
                OnNavigateToCursor.Invoke(false, false);
            }
        }

        public void OnUseCommandToggle(InputAction.CallbackContext context)
        {
            if (context.started || context.canceled)
            {
                OnUseCommandToggleAction.Invoke(context.started);
            }
        }

        public void OnPoint(InputAction.CallbackContext context)
        {
            OnMousePositionChanged.Invoke(context.ReadValue<Vector2>());
        }

        public void OnZoom(InputAction.CallbackContext context)
        {
            if (context.performed && !InputManager.IsPointerBlockedByUI(context))
            {
                // The axis value is rounded to an int; for example 0.6 becomes 1 and -0.4 becomes
                // 0.
                OnChangeZoom.Invoke(Mathf.RoundToInt(context.ReadValue<float>()));
            }
        }

        public void OnHotbarScroll(InputAction.CallbackContext context)
        {
            if (context.performed)
            {
                OnChangeEquippedItem.Invoke(Mathf.RoundToInt(context.ReadValue<float>()));
            }
        }

        public void OnHotbarSlot(InputAction.CallbackContext context)
        {
            // The slot number is read from the action name after "Hotbar": Hotbar3 parses to 3 and
            // fires slot index 2. A name with no number after the prefix fails the parse and is
            // ignored.
            if (!context.started || !int.TryParse(context.action.name.Substring("Hotbar".Length), out int slot))
            {
                return;
            }

            if (_hotbarSlotActions.TryGetValue(slot - 1, out Action action))
            {
                action?.Invoke();
            }
        }

        public void OnResetPlayerPosition(InputAction.CallbackContext context)
        {
            if (context.started)
            {
                OnResetPlayerPositionAction.Invoke();
            }
        }

        public void OnTeleportSpawn(InputAction.CallbackContext context)
        {
            if (context.started)
            {
                OnPlayerTeleportSpawnAction.Invoke();
            }
        }
    }
}
