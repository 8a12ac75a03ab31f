/*
 * Central hub for character action notifications and state flags. Executors call the Notify
 * methods through IActionMediatorProvider, and listeners subscribe to the matching events through
 * IActionMediatorInfo. Each Notify simply raises its event, so a call with no subscribers does
 * nothing. The three flags hold whatever their setters last wrote and raise no event, so readers
 * must poll them.
 */
using System;
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost.Character.Actions.Mediators
{
    public class ActionMediator : IActionMediatorProvider, IActionMediatorInfo
    {
        public event Action<Command> OnCommandQueued;
        public event Action<Command> OnCommandApproaching;
        public event Action<Command> OnCommandExecution;
        public event Action<Command> OnCommandFinished;
        /// <summary>
        /// The bool tells listeners whether the cancelled command was on the current target, as
        /// reported by the command controller's replace.
        /// </summary>
        public event Action<Command, bool> OnCommandCancelled;
        public event Action OnCommandsReset;
        /// <summary>
        /// Carries the nav and held flags from cursor navigation input, in that order.
        /// </summary>
        public event Action<bool, bool> OnCommandCursorNav;
        public event Action<ClientItemAccessor, int> OnItemPickedUp;
        public event Action<Transform> OnSeated;
        /// <summary>
        /// Fed by the animation listener hooked up in CharacterActionController, carrying the
        /// event's name.
        /// </summary>
        public event Action<string> OnAnimationEvent;

        public bool IsCurrentlyExecuting => _isCurrentlyExecuting;
        private bool _isCurrentlyExecuting;

        public bool IsMovementBlocked => _isMovementBlocked;
        private bool _isMovementBlocked;
        
        public bool IsRotationBlocked => _isRotationBlocked;
        private bool _isRotationBlocked;


        public void NotifyCommandQueued(Command command) => OnCommandQueued?.Invoke(command);
        public void NotifyCommandApproaching(Command command) => OnCommandApproaching?.Invoke(command);
        public void NotifyCommandExecution(Command command) => OnCommandExecution?.Invoke(command);
        public void NotifyCommandFinished(Command command) => OnCommandFinished?.Invoke(command);

        public void NotifyCommandCancelled(Command command, bool isCurrentTarget) => OnCommandCancelled?.Invoke(command, isCurrentTarget);

        public void NotifyCommandsReset() => OnCommandsReset?.Invoke();
        public void NotifyItemPickedUp(ClientItemAccessor itemDefinition, int quantity) => OnItemPickedUp?.Invoke(itemDefinition, quantity);
        public void NotifyOnSeated(Transform attachmentPoint) => OnSeated?.Invoke(attachmentPoint);
        public void NotifyOnCommandCursorNav(bool nav, bool held) => OnCommandCursorNav?.Invoke(nav, held);
        public void NotifyAnimationEvent(string eventName) => OnAnimationEvent?.Invoke(eventName);


        public void SetCurrentlyExecuting(bool isExecuting) => _isCurrentlyExecuting = isExecuting;
        public void SetBlockedMovement(bool isBlocked) => _isMovementBlocked = isBlocked;
        public void SetBlockedRotation(bool isBlocked) => _isRotationBlocked = isBlocked;

    }
}
