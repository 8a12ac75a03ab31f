/*
 * Moves the player's CharacterController from mediator data each tick and keeps the character
 * view's animation and facing in step. OnMovementData runs on every mediator notification. It
 * reads the input into a target velocity, with speed boost, sprint, air speed, gravity and jump
 * handling, then eases the actual velocity toward it with timers before calling Move. Look-at
 * events snap facing to fixed angle steps. Trigger and key events play animations. Equipment
 * events attach or detach items on the view. Subscriptions can be dropped and restored with
 * SetActive, which also clears motion state.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Items;
using System;
using UnityEngine;

namespace Moonfrost.Character
{
    public class PlayerCharacterController : ICharacterController
    {
        const float VELOCITY_THRESHOLD = .2f;
        const string AIRBORN_KEY = "InAir";
        const string JUMP_UP_KEY = "JumpUp";
        const string JUMP_DOWN_KEY = "JumpDown";

        public IItemUser ItemUser => _actionController.CommandExecutor;
        /// <summary>
        /// Persists between ticks; it is only rewritten while there is movement input, so the
        /// character keeps its last facing when it stops.
        /// </summary>
        private Vector3 _lookAtDirection = Vector3.zero;
        private PlayerCharacterView _view;
        private bool _standingStill = true;

        // Data

        private CharacterMovementData _movementData;
        private Vector3 _activeVelocity = Vector3.zero;
        private Vector3 _targetVelocity = Vector3.zero;
        private IInputDataMediatorInfo _dataMediator;
        private CharacterController _characterController;
        private GameObject _gameObject;
        private PlayerEquipmentMediator _playerEquipmentMediator;

        public GameObject CharacterGameObject => _gameObject;

        // Action Controller

        private Moonfrost.Character.Actions.CharacterActionController _actionController;

        // Animation

        private CharacterAnimationListener _characterAnimationListener;

        // Timers

        private bool _isAccelerating;
        private bool _isDeccelerating;
        private bool _isJumping;
        private bool _isFalling;
        private float _jumpTimer;
        private float _idleTimer;
        private float _moveTimer;

        /// <summary>
        /// The movement data must be a CharacterMovementData, or the cast gives null and the calls
        /// below throw. The game object also needs a CharacterPrefabData child.
        /// </summary>
        public PlayerCharacterController(PlayerCharacterControllerArgs creationArgs)
        {
            // movement data
            _movementData = creationArgs.CharacterMovementData as CharacterMovementData;
            _dataMediator = creationArgs.InputMediator;
            _playerEquipmentMediator = creationArgs.PlayerEquipmentMediator;

            // view
            _view = new PlayerCharacterView();
            _view.SetAnimator(creationArgs.Animator);
            _view.SetGameObject(creationArgs.GameObject);

            // view for mover movement data
            _view.SetMovementCommand(_movementData.GetMovementCommand());

            // view for jump movement data
            _view.SetJumpCommands(
                _movementData.GetCommand(AIRBORN_KEY, InputType.Modifier),
                _movementData.GetCommand(JUMP_UP_KEY, InputType.SingleAction),
                _movementData.GetCommand(JUMP_DOWN_KEY, InputType.SingleAction));

            _gameObject = creationArgs.GameObject;

            // Without a CharacterController, TeleportCharacter and the movement methods have no
            // controller to use.
            if (creationArgs.HasCharacterController)
            {
                _characterController = _gameObject.GetComponent<CharacterController>();
            }

            CharacterPrefabData prefData = _gameObject.GetComponentInChildren<CharacterPrefabData>();
            _view.SetAttachmentPoints(prefData.JointHead, prefData.JointRightGrip, prefData.JointCarry);
            _view.SetCharacterPrefab(prefData);

            // Animation

            _characterAnimationListener = _gameObject.GetComponentInChildren<CharacterAnimationListener>();

            // ActionController

            _actionController = creationArgs.ActionController;
            _actionController.SetAnimationListener(_characterAnimationListener);

            Subscribe();
            SubscribeEquipment();

            // Runs after the equipment subscription, so any equip event it raises already reaches
            // OnItemEquipped.
            _playerEquipmentMediator.OnActiveHotbarSlotChanged();
        }

        /// <summary>
        /// The finalizer removes only the equipment handlers; the mediator handlers are removed
        /// through SetActive(false).
        /// </summary>
        ~PlayerCharacterController()
        {
            UnsubscribeEquipment();
        }

        public void SetActive(bool active)
        {
            if (active) Subscribe();
            else
            {
                Unsubscribe();
                ResetState();
            }
        }

        void Subscribe()
        {
            // Removing first makes repeated Subscribe calls harmless. Removing a handler that was
            // never added does nothing in C#, so each handler is attached at most once.
            Unsubscribe();

            _dataMediator.OnMovementData += OnMovementData;
            _dataMediator.OnRotation += OnLookAt;
            _dataMediator.OnTriggerAnimation += OnTriggerAnimation;
            _dataMediator.OnSetAnimationKey += OnSetAnimationKey;
        }

        void Unsubscribe()
        {
            _dataMediator.OnMovementData -= OnMovementData;
            _dataMediator.OnRotation -= OnLookAt;
            _dataMediator.OnTriggerAnimation -= OnTriggerAnimation;
            _dataMediator.OnSetAnimationKey -= OnSetAnimationKey;
        }

        void SubscribeEquipment()
        {
            _playerEquipmentMediator.OnItemEquipped += OnItemEquipped;
            _playerEquipmentMediator.OnItemUnequipped += OnItemUnequipped;
        }

        void UnsubscribeEquipment()
        {
            _playerEquipmentMediator.OnItemEquipped -= OnItemEquipped;
            _playerEquipmentMediator.OnItemUnequipped -= OnItemUnequipped;
        }

        public void TeleportCharacter(Vector3 position)
        {
            _characterController.transform.position = position;

            // Reports the new position to the mediator right away instead of waiting for the next
            // movement tick.
            _dataMediator.SetPosition(position);

            // force sync transforms so the input anchor is instantly updated and doesnt lag behind the character
            // which could change the rotation of the character on initial input handling (at game start with the reset input state too).

            Physics.SyncTransforms();
        }

        void OnMovementData()
        {
            // While movement is blocked, the view still gets a velocity (gravity or jump, no
            // horizontal input). Move is not called, and the active velocity snaps to the target.
            // This makes easing restart from that value once movement resumes.
            if (_actionController.ActionMediatorInfo.IsMovementBlocked)
            {
                CalculateVelocities();
                _view.ApplyVelocity(_targetVelocity, _lookAtDirection, VELOCITY_THRESHOLD);
                _activeVelocity = _targetVelocity;
                return;
            }

            if (_dataMediator.MovementData.movementDirection.magnitude != 0)
            {
                _lookAtDirection.x = _dataMediator.MovementData.movementDirection.x;
                _lookAtDirection.z = _dataMediator.MovementData.movementDirection.y;
                if (!_dataMediator.MovementData.perspectivised)
                {
                    // Raw input is rotated 45 degrees around the vertical axis, the same rotation
                    // CalculateVelocities applies. This keeps the facing in line with the
                    // direction of travel.
                    _lookAtDirection = Quaternion.AngleAxis(45, Vector3.up) * _lookAtDirection;
                }
                _standingStill = false;
            }
            else if (!_standingStill)
            {
                _standingStill = true;

                // stopped moving from a movement state, give feedback
                VFX.VFXSystemInitializer.system.PlayVFX(_movementData.vfxStopping, _gameObject.transform.position, _gameObject.transform.rotation).Forget();
            }

            CalculateVelocities();
            TimeBasedMovement();
            // The view receives the controller's actual velocity after Move, so collisions are
            // reflected in the animation. The new position is then fed back to the mediator.
            _view.ApplyVelocity(_characterController.velocity, _lookAtDirection, VELOCITY_THRESHOLD);
            _dataMediator.SetPosition(_gameObject.transform.position);
        }

        void OnLookAt()
        {
            if (_actionController.ActionMediatorInfo.IsRotationBlocked) return;

            // convert look direction to quaternion so we can work with it.
            Quaternion rot = Quaternion.LookRotation(_dataMediator.MovementData.lookAtDirection, Vector3.up);

            // Turn rot into euler, turn it into degrees, get the Y rotation, meaning we target the Y axis.
            // Next round it to the nearest whole number we want, e.g. 90 degree turns (values are in euler degrees)

            float rotY = Mathf.RoundToInt(rot.eulerAngles.y / _movementData.SteppedRotationSize) * _movementData.SteppedRotationSize;

            Quaternion roundedRot = Quaternion.Euler(new Vector3(0, rotY, 0));

            _view.LookAtTarget(roundedRot * Vector3.forward);

        }

        void OnTriggerAnimation(string key, bool success)
        {
            // Result and start are set on the view before the command is applied, so the animation
            // is applied with the outcome already known.
            AnimatorCommands command = _movementData.GetCommand(key, InputType.SingleAction);
            _view.SetActionResult(success);
            _view.StartAction();
            _view.ApplyCommand(command, true);
        }

        private void OnSetAnimationKey(string key, bool success)
        {
            _view.SetAnimationKey(key, success);
        }

        /// <summary>
        /// The look direction and jump timer are kept. The view is sent a zero velocity so the
        /// character stops animating movement.
        /// </summary>
        void ResetState()
        {
            _activeVelocity = Vector3.zero;
            _targetVelocity = Vector3.zero;

            _isFalling = false;
            _isJumping = false;
            _isAccelerating = false;
            _isDeccelerating = false;

            _moveTimer = 0;

            _view.ApplyVelocity(_targetVelocity, _lookAtDirection, VELOCITY_THRESHOLD);
        }

        void CalculateVelocities()
        {
            if (_actionController.ActionMediatorInfo.IsMovementBlocked)
            {
                _targetVelocity = Vector3.zero;
            }
            else
            {
                _targetVelocity.x = _dataMediator.MovementData.movementDirection.x;
                _targetVelocity.z = _dataMediator.MovementData.movementDirection.y;
            }

            // Uses the raw input before normalizing. Example: with verticalSpeedBoost 1.5, full
            // forward input (z = 1) gives 1 × 0.5 + 1 = 1.5, and pure sideways input (z = 0) gives
            // 1.
            float speedBoost = ((Mathf.Abs(_targetVelocity.z) * (_movementData.verticalSpeedBoost - 1)) + 1);
            _targetVelocity.Normalize();

            if (_characterController.isGrounded)
            {
                _targetVelocity = _targetVelocity * _movementData.maximumSpeed * speedBoost *
                    (_dataMediator.MovementData.sprint ? 1.0f : _movementData.walkingSpeed);

                // just landed
                if (_isFalling)
                {
                    _view.Land();
                    VFX.VFXSystemInitializer.system.PlayVFX(_movementData.vfxLanding, _gameObject.transform.position, _gameObject.transform.rotation).Forget();
                    _isFalling = false;
                }
            }
            else
            {
                _targetVelocity *= _movementData.maximumAirSpeed;

                // went into the air from movement
                if (!_isJumping && !_isFalling)
                {
                    _isFalling = true;
                    _view.JumpDown();
                }
            }

            // rotate movement vector to stop it moving on only the diagonal axis.
            if (!_dataMediator.MovementData.perspectivised)
            {
                _targetVelocity = Quaternion.AngleAxis(45, Vector3.up) * _targetVelocity;
            }

            // apply gravity
            _targetVelocity.y = -_movementData.jumpDropForce;

            if (_dataMediator.MovementData.jump)
            {
                // A new jump needs the jump timer at zero, so a cooldown follows each released
                // jump until HandleTimers resets the timer.
                if (_jumpTimer == 0 && _characterController.isGrounded)
                {
                    _isJumping = true;
                    VFX.VFXSystemInitializer.system.PlayVFX(_movementData.vfxJumping, _gameObject.transform.position, _gameObject.transform.rotation).Forget();
                    _view.JumpUp();
                }

                if (_isJumping)
                {
                    _targetVelocity.y = _movementData.jumpForce;
                }
            }
            // just stopped jumping
            else if (_isJumping)
            {
                // reached peak
                if (_jumpTimer > _movementData.minimumJumpTime)
                {
                    StopJump();
                    _isFalling = true;
                }
                else
                {
                    _targetVelocity.y = _movementData.jumpForce;
                }
            }
        }

        void TimeBasedMovement()
        {
            HandleTimers();

            if (_characterController.isGrounded)
            {
                if (_isAccelerating)
                {
                    // The lerp starts from the already-moved velocity each tick, so it closes in
                    // faster than linear. Lerp clamps t, so once moveTimer reaches acceleration
                    // the velocity equals the target. Example: acceleration 0.5 and a timestep of
                    // 0.02 give t = 0.04 on the first tick.
                    _activeVelocity = Vector3.Lerp(_activeVelocity, _targetVelocity, _moveTimer / _movementData.acceleration);
                }
                else if (_isDeccelerating)
                {
                    _activeVelocity = Vector3.Lerp(_activeVelocity, _targetVelocity, _moveTimer / _movementData.deceleration);
                }
            }
            else
            {
                if (_isAccelerating)
                {
                    _activeVelocity = Vector3.Lerp(_activeVelocity, _targetVelocity, _moveTimer / _movementData.airAcceleration);
                }
                else if (_isDeccelerating)
                {
                    _activeVelocity = Vector3.Lerp(_activeVelocity, _targetVelocity, _moveTimer / _movementData.airDeceleration);
                }
            }

            _characterController.Move(_activeVelocity * Time.deltaTime);
        }

        /// <summary>
        /// Runs before the lerp in TimeBasedMovement, so the move timer is already one step above
        /// zero on the first eased tick.
        /// </summary>
        void HandleTimers()
        {
            // Smooth out the character's initial movement from idle to running, and also for running to another direction than it's currently facing.
            if (!_isAccelerating && _targetVelocity.magnitude > _activeVelocity.magnitude)
            {
                ResetMoveTimer();
                ResetIdleTimer();
                _isAccelerating = true;
                _isDeccelerating = false;
            }
            // Smooth out the character's movement from running to idle.
            else if (!_isDeccelerating && _targetVelocity.magnitude < _activeVelocity.magnitude)
            {
                ResetMoveTimer();
                ResetIdleTimer();
                _isAccelerating = false;
                _isDeccelerating = true;
            }
            // just dropping, reset state
            else if (_targetVelocity.magnitude == _movementData.jumpDropForce
                && _activeVelocity.magnitude == _movementData.jumpDropForce)
            {
                _isAccelerating = false;
                _isDeccelerating = false;
                ResetMoveTimer();

                _idleTimer += Time.fixedDeltaTime;
                _dataMediator.SetIdleTime(_idleTimer);
            }

            if (_isAccelerating || _isDeccelerating)
            {
                _moveTimer += Time.fixedDeltaTime;
            }

            // Need jump for now because we dont want to reset jump timer when we cancel out of the jump after the minimum time.
            if (_isJumping)
            {
                _jumpTimer += Time.fixedDeltaTime;

                // Holding jump past maximumJumpTime ends the jump and resets the timer at once.
                if (_jumpTimer > _movementData.maximumJumpTime)
                {
                    ResetJumpTimer();
                    StopJump();

                    _isFalling = true;
                }
            }
            else
            {
                // After a released jump, the timer keeps counting until it passes minimumJumpTime
                // and then resets to zero, allowing the next jump.
                if (!_isJumping && _jumpTimer > _movementData.minimumJumpTime)
                {
                    ResetJumpTimer();
                }
                else if (!_isJumping && _jumpTimer > 0 && _jumpTimer <= _movementData.minimumJumpTime)
                {
                    _jumpTimer += Time.fixedDeltaTime;
                }
            }
        }

        void StopJump()
        {
            _isJumping = false;
            // Chooses the landing or falling animation depending on whether the controller touches
            // ground at that moment.
            if (_characterController.isGrounded)
            {
                _view.Land();
            }
            else
            {
                _view.JumpDown();
            }
        }


        void ResetIdleTimer()
        {
            _idleTimer = 0;
            _dataMediator.SetIdleTime(_idleTimer);
        }

        void ResetJumpTimer()
        {
            _jumpTimer = 0;
        }

        void ResetMoveTimer()
        {
            _moveTimer = 0;
        }

        void OnItemEquipped(EquippableItem item)
        {
            // Null is passed through to the view. Placeable items are skipped for both attaching
            // and unequipping.
            if (item == null || !item.Definition.IsPlaceable)
            {
                _view.AttachItem(item);
            }
        }

        void OnItemUnequipped(EquippableItem item)
        {
            if (item == null || !item.Definition.IsPlaceable)
            {
                _view.UnequipItem(item);
            }
        }
    }
}
