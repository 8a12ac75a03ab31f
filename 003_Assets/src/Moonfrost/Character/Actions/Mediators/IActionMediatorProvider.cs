/*
 * Write side of the action mediator. Callers report each stage of a command through the Notify
 * methods and change state through the three setters. OnAnimationEvent carries an animation event
 * name as a string.
 */
using System;
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost.Character.Actions.Mediators
{
    public interface IActionMediatorProvider
    {
        event Action<string> OnAnimationEvent;

        void NotifyCommandQueued(Command command);
        void NotifyCommandApproaching(Command command);
        void NotifyCommandExecution(Command command);
        void NotifyCommandFinished(Command command);
        void NotifyCommandCancelled(Command command, bool isCurrentTarget);
        void NotifyCommandsReset();
        void NotifyItemPickedUp(ClientItemAccessor itemDefinition, int quantity);
        void NotifyOnSeated(Transform attachmentPoint);

        /// <summary>
        /// These setters pair by name with IsCurrentlyExecuting, IsMovementBlocked and
        /// IsRotationBlocked on IActionMediatorInfo.
        /// </summary>
        void SetCurrentlyExecuting(bool isExecuting);
        void SetBlockedMovement(bool isBlocked);
        void SetBlockedRotation(bool isBlocked);
    }
}
