/*
 * A single hub that input devices write movement state into and that character code reads and
 * subscribes to. Setters change the stored InputMovementData and CharacterInformation in place and
 * raise no event. Consumers hear of movement changes only when NotifyDataChange is called. The
 * Notify and animation methods forward their arguments to the matching events. NotifyInputChanged
 * raises OnInputChanged only when the active input source really changes.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost.Character
{
    //shared notification between all InputDevice var's and PlayerController
    public class InputDataMediator : IInputDataMediatorProvider, IInputDataMediatorInfo
    {
        /// <summary>
        /// Static, so it applies to every mediator. When true, look changes raise OnRotation even
        /// while moving, and PlayerCharacterView stops turning the model toward its movement
        /// target.
        /// </summary>
        public static bool FreeRotation;
        private InputMovementData _movementData;
        private CharacterInformation _characterInformation;
        private ICharacterInput _currentInput;

        public event Action OnMovementData;
        public event Action<bool> OnInputChanged;
        public event Action OnRotation;
        public event Action<bool> OnInteractAction;
        public event Action<bool> OnUseAction;
        public event Action<bool, bool> OnNavigateToCursorAction;
        public event Action<bool> OnUseCommandToggleAction;
        public event Action<string, bool> OnTriggerAnimation;
        public event Action<string, bool> OnSetAnimationKey;
        public event Action OnPlayerResetPositionAction;
        public event Action OnPlayerTeleportSpawnAction;
        
        public float IdleTime => _movementData.idleTime;

        /// <summary>
        /// InputMovementData is a struct, so this returns a copy. Changes must go through the
        /// setters.
        /// </summary>
        public InputMovementData MovementData => _movementData;

        public CharacterInformation CharacterInformation => _characterInformation;

        public void NotifyDataChange() => OnMovementData?.Invoke();

        /// <summary>
        /// The reference check filters repeated reports from the same source, so NavMeshInput,
        /// which stops pathing on this event, only stops on a real switch. The controller must not
        /// be null, because IsQueueBreaker is read from it.
        /// </summary>
        public void NotifyInputChanged(ICharacterInput controller)
        {
            if (controller != _currentInput)
            {
                _currentInput = controller;
                
                OnInputChanged?.Invoke(_currentInput.IsQueueBreaker);
            }
        }

        public void SetMovementDirection(Vector2 dir, bool perspectivised)
        {
            _movementData.movementDirection = dir;
            _movementData.perspectivised = perspectivised;
        }

        /// <summary>
        /// Flattens the target to the character's height and stores the unit horizontal direction
        /// toward it. Example: with the character at (0,1,0) and the target at (3,5,4), the stored
        /// direction is (0.6,0,0.8). A target straight above or below normalizes to zero.
        /// OnRotation fires only with free rotation or while the movement direction is zero, so
        /// turning while walking is left to movement.
        /// </summary>
        public void SetLookDirection(Vector3 target)
        {
            target.y = _characterInformation.position.y;
            var dif = target - _characterInformation.position;
            dif.y = 0;
            dif.Normalize();
            _movementData.lookAtDirection = dif;
            if(FreeRotation || _movementData.movementDirection.magnitude == 0) OnRotation?.Invoke();
        }

        public void SetSprint(bool sprint)
        {
            _movementData.sprint = sprint;
        }
        public void SetJump(bool jump)
        {
            _movementData.jump = jump;
        }
        
        /// <summary>
        /// Also publishes the position as the global shader vector _PlayerPos, so any shader can
        /// read where the player stands.
        /// </summary>
        public void SetPosition(Vector3 position)
        {
            _characterInformation.position = position;
            Shader.SetGlobalVector("_PlayerPos", position);

        }
        
        public void NotifyInteractAction(bool navigateOnFail)
        {
            OnInteractAction?.Invoke(navigateOnFail);
        }

        public void NotifyUseAction(bool held)
        {
            OnUseAction?.Invoke(held);
        }

        public void NotifyUseCommandToggleAction(bool isActive)
        {
            OnUseCommandToggleAction?.Invoke(isActive);
        }
        
        public void NotifyNavigateToCursorAction(bool nav, bool held)
        {
            OnNavigateToCursorAction?.Invoke(nav, held);
        }

        public void TriggerAnimation(string key, bool success)
        {
            OnTriggerAnimation?.Invoke(key, success);
        }

        public void SetAnimationKey(string key, bool value)
        {
            OnSetAnimationKey?.Invoke(key, value);
        }

        public void SetIdleTime(float time)
        {
            _movementData.idleTime = time;
        }

        /// <summary>
        /// The defaults set here make sprint start as true.
        /// </summary>
        public InputDataMediator()
        {
            _movementData = new InputMovementData();
            _characterInformation = new CharacterInformation();
            _movementData.SetDefault();
        }

        public void NotifyPlayerResetPositionAction()
        {
            OnPlayerResetPositionAction?.Invoke();
        }

        internal void NotifyPlayerTeleportSpawnAction()
        {
            OnPlayerTeleportSpawnAction?.Invoke();
        }
    }

    public struct InputMovementData
    {
        public Vector3 lookAtDirection;
        public Vector2 movementDirection;
        public bool sprint;
        public bool jump;
        public bool perspectivised;
        public float idleTime;

        /// <summary>
        /// Sprint defaults to true and every other field to zero or false.
        /// </summary>
        public void SetDefault()
        {
            lookAtDirection = Vector3.zero;
            movementDirection = Vector2.zero;
            sprint = true;
            jump = false;
            perspectivised = false;
            idleTime = 0f;
        }
    }
}
