/*
 * Drives the character from automated sources instead of direct input: nav-mesh paths toward a
 * command target and cursor-following navigation. Both write their directions into the shared
 * InputDataMediator with perspectivised set to true, so controllers use them without the 45 degree
 * rotation. Events from the action mediator decide when each source starts or stops. They also
 * forward command animations to the mediator.
 */
using Moonfrost.Character.Actions.Mediators;
using UnityEngine;

namespace Moonfrost.Character
{
    public class CharacterTargetingInput : ICharacterInput
    {
        private IActionMediatorInfo _actionMediator;
        private InputDataMediator _mediator;

        public IInputDataMediatorProvider InputData => _mediator;
        public IInputDataMediatorInfo InputInfo => _mediator;

        public bool IsQueueBreaker => false;

        NavMeshInput _navMeshInput;
        CursorNavInput _cursorNavInput;

        /// <summary>
        /// Both navigation helpers are wired to the mediator at construction. Only
        /// SetActionMediator connects the command events.
        /// </summary>
        public CharacterTargetingInput(InputDataMediator mediator)
        {
            _mediator = mediator;
            _navMeshInput = new NavMeshInput(_mediator);
            _navMeshInput.OnNavMeshDirection += NavMeshInputOnOnNavMeshDirection;

            _cursorNavInput = new CursorNavInput(_mediator);
            _cursorNavInput.OnCursorNavDirection += OnCursorNavDirection;
        }

        public void SetActionMediator(IActionMediatorInfo actionMediatorInfo)
        {
            _actionMediator = actionMediatorInfo;
            _actionMediator.OnSeated += OnSeated;
            _actionMediator.OnCommandCursorNav += OnCommandCursorNav;
            _actionMediator.OnCommandApproaching += TargetOnCommandApproach;
            _actionMediator.OnCommandExecution += TargetOnCommandExecution;
            _actionMediator.OnCommandFinished += TargetOnCommandFinished;
            _actionMediator.OnCommandCancelled += TargetOnCommandCancelled;
            _actionMediator.OnCommandsReset += TargetOnCommandsReset;
        }

        void NavMeshInputOnOnNavMeshDirection(Vector2 obj, bool jump)
        {
            // The jump flag from the nav mesh is not forwarded.
            _mediator.SetMovementDirection(obj, true);
        }

        void OnCursorNavDirection(Vector2 dir)
        {
            _mediator.SetMovementDirection(dir, true);
        }

        void OnCommandCursorNav(bool started, bool held)
        {
            // Nav-mesh movement is stopped before cursor navigation starts, so only one source
            // writes directions.
            if (started)
            {
                _navMeshInput.StopNavMesh(false);
                _mediator.NotifyInputChanged(this);
                _cursorNavInput.StartCursorNav(held);
            }
            else
            {
                // Zeroes the direction before stopping, so the character does not keep the last
                // cursor-nav vector.
                _mediator.SetMovementDirection(Vector2.zero, false);
                _cursorNavInput.StopCursorNav(false);
            }
        }

        void TargetOnCommandsReset()
        {
            _mediator.SetMovementDirection(Vector2.zero, false);
            _navMeshInput.StopNavMesh(false);
        }

        void TargetOnCommandExecution(Actions.Commands.Command command)
        {
            // The direction is cleared only when the nav mesh is driving, so manual movement is
            // left untouched.
            if (_navMeshInput.IsNavMeshInCharge)
            {
                _mediator.SetMovementDirection(Vector2.zero, false);
                _navMeshInput.StopNavMesh(false);
            }

            // send command to character view (animation)
            _mediator.TriggerAnimation(command.GetAnimationCommand(), command.IsResultSuccessful());
            // The continuous animation key stays on until TargetOnCommandFinished clears the same
            // key.
            _mediator.SetAnimationKey(command.GetContinuousAnimationKey(), true);

        }

        void TargetOnCommandFinished(Actions.Commands.Command command)
        {
            _mediator.SetAnimationKey(command.GetContinuousAnimationKey(), false);
        }

        void TargetOnCommandApproach(Actions.Commands.Command command)
        {
            // Claims input even when there is no target; only a non-null target starts nav-mesh
            // travel.
            _mediator.NotifyInputChanged(this);
            if (command != null && command.Target != null)
            {
                _navMeshInput.ReceiveNavMeshTarget(command.Target.Position);
            }
        }

        void TargetOnCommandCancelled(Actions.Commands.Command command, bool isCurrentTarget)
        {
            // Cancelling a queued command that is not the current target leaves movement alone.
            if (!isCurrentTarget) return;

            // stop character moving
            _mediator.SetMovementDirection(Vector2.zero, false);
            _navMeshInput.StopNavMesh(false);
        }

        void OnSeated(Transform attachmentPoint)
        {
            // stop character moving
            _mediator.SetMovementDirection(Vector2.zero, false);
        }
    }
}
