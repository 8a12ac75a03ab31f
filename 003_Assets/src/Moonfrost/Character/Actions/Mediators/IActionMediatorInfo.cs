/*
 * Read side of the action mediator: the events a listener can subscribe to as commands are queued,
 * approached, executed, finished, cancelled or reset. It also exposes flags for whether a command
 * is executing and whether movement or rotation is blocked.
 */
using System;
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost.Character.Actions.Mediators
{
    public interface IActionMediatorInfo
    {
        event Action<Command> OnCommandQueued;
        event Action<Command> OnCommandApproaching;
        event Action<Command> OnCommandExecution;
        event Action<Command> OnCommandFinished;
        /// <summary>
        /// The bool matches the isCurrentTarget argument of NotifyCommandCancelled on the provider
        /// side.
        /// </summary>
        event Action<Command, bool> OnCommandCancelled;
        event Action OnCommandsReset;
        event Action<bool, bool> OnCommandCursorNav;
        event Action<ClientItemAccessor, int> OnItemPickedUp;
        event Action<Transform> OnSeated;

        bool IsCurrentlyExecuting { get; }
        bool IsMovementBlocked { get; }
        bool IsRotationBlocked { get; }
    }
}
