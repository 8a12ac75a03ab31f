/*
 * Read side of the input mediator. It has events for movement, rotation, interaction, use, cursor
 * navigation, animation keys and position resets. It also exposes the current movement data, idle
 * time and character information.
 */
using System;
using UnityEngine;

namespace Moonfrost.Character
{
    public interface IInputDataMediatorInfo
    {
        event Action OnMovementData;
        event Action<bool> OnInputChanged;
        event Action OnRotation;
        event Action<bool> OnInteractAction;
        event Action<bool> OnUseAction;
        event Action<bool, bool> OnNavigateToCursorAction;
        event Action<bool> OnUseCommandToggleAction;
        event Action<string, bool> OnTriggerAnimation;
        event Action<string, bool> OnSetAnimationKey;
        event Action OnPlayerResetPositionAction;
        event Action OnPlayerTeleportSpawnAction;

        float IdleTime { get; }

        InputMovementData MovementData { get; }

        CharacterInformation CharacterInformation { get; }

        /// <summary>
        /// SetPosition and SetIdleTime are the only members of this view that change state.
        /// </summary>
        void SetPosition(Vector3 position);

        void SetIdleTime(float time);
    }
}
