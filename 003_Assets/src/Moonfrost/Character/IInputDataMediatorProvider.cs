/*
 * Write side of the input mediator: sets the movement direction and signals a position reset.
 */
using UnityEngine;

namespace Moonfrost.Character
{
    public interface IInputDataMediatorProvider
    {
        void SetMovementDirection(Vector2 dir, bool perspectivised);

        void NotifyPlayerResetPositionAction();
    }
}
