/*
 * Moves a plain anchor object from mediator movement data without physics. It uses the same eased
 * acceleration as the player controller but has no gravity, jumping, sprint or grounding. Each
 * mediator notification computes a target velocity, adjusts the timers and lerp, and then shifts
 * the transform directly. SetActive attaches or detaches the single mediator handler and clears
 * motion state when turned off.
 */
using System;
using UnityEngine;

namespace Moonfrost.Character
{
    public class VirtualCharacterController : ICharacterController
    {
        /// <summary>
        /// No item user exists for this controller, so callers get null.
        /// </summary>
        public IItemUser ItemUser => null;
        private BaseMovementData _movementData;
        private IInputDataMediatorInfo _dataMediator;
        private Vector3 _activeVelocity = Vector3.zero;
        private Vector3 _targetVelocity = Vector3.zero;
        private GameObject _virtualAnchorGO;

        public GameObject CharacterGameObject => _virtualAnchorGO;

        // Timers
        private bool _isAccelerating;
        private bool _isDeccelerating;
        private float _moveTimer;

        public VirtualCharacterController(PlayerCharacterControllerArgs creationArgs)
        {
            _virtualAnchorGO = creationArgs.GameObject;
            _movementData = creationArgs.CharacterMovementData;
            _dataMediator = creationArgs.InputMediator;

            // Subscribes in the constructor, so the anchor follows input right away without a
            // SetActive call.
            _dataMediator.OnMovementData += OnMovementData;
        }

        public void TeleportCharacter(Vector3 position)
        {
            // Only the transform moves; unlike the player controller, the new position is not
            // reported to the mediator.
            _virtualAnchorGO.transform.position = position;
        }

        public void SetActive(bool active)
        {
            if (active)
            {
                // Removing before adding keeps exactly one subscription, however many times
                // SetActive(true) is called.
                _dataMediator.OnMovementData -= OnMovementData;
                _dataMediator.OnMovementData += OnMovementData;
            }
            else
            {
                _dataMediator.OnMovementData -= OnMovementData;
                ResetState();
            }
        }

        void ResetState()
        {
            _activeVelocity = Vector3.zero;
            _targetVelocity = Vector3.zero;

            _isAccelerating = false;
            _isDeccelerating = false;

            _moveTimer = 0;
        }

        void OnMovementData()
        {
            CalculateVelocities();
            TimeBasedMovement();
        }

        void CalculateVelocities()
        {
            _targetVelocity.x = _dataMediator.MovementData.movementDirection.x;
            _targetVelocity.z = _dataMediator.MovementData.movementDirection.y;

            // Normalizing makes every nonzero input move at maximumSpeed, whatever the stick
            // deflection.
            _targetVelocity.Normalize();

            _targetVelocity *= _movementData.maximumSpeed;

            // Raw input is rotated 45 degrees around the vertical axis; perspectivised directions
            // are used as given.
            if (!_dataMediator.MovementData.perspectivised)
            {
                _targetVelocity = Quaternion.AngleAxis(45, Vector3.up) * _targetVelocity;
            }
        }

        void TimeBasedMovement()
        {
            HandleTimers();

            if (_isAccelerating)
            {
                _activeVelocity = Vector3.Lerp(_activeVelocity, _targetVelocity,
                    _moveTimer / _movementData.acceleration);
            }
            else if (_isDeccelerating)
            {
                _activeVelocity = Vector3.Lerp(_activeVelocity, _targetVelocity,
                    _moveTimer / _movementData.deceleration);
            }

            // The transform is shifted directly, so nothing stops the anchor passing through
            // geometry.
            _virtualAnchorGO.transform.position += _activeVelocity * Time.deltaTime;
        }

        /// <summary>
        /// The acceleration state flips only when the target and active speeds differ. Example:
        /// from rest, a target of 5 against 0 starts acceleration with the timer at zero. Once the
        /// lerp reaches the target, neither branch fires, and the timer keeps counting while the
        /// flag stays set.
        /// </summary>
        void HandleTimers()
        {
            // Smooth out the character's initial movement from idle to running, and also for running to another direction than it's currently facing.
            if (!_isAccelerating && _targetVelocity.magnitude > _activeVelocity.magnitude)
            {
                _moveTimer = 0;
                _isAccelerating = true;
                _isDeccelerating = false;
            }
            // Smooth out the character's movement from running to idle.
            else if (!_isDeccelerating && _targetVelocity.magnitude < _activeVelocity.magnitude)
            {
                _moveTimer = 0;
                _isAccelerating = false;
                _isDeccelerating = true;
            }

            if (_isAccelerating || _isDeccelerating)
            {
                _moveTimer += Time.fixedDeltaTime;
            }
        }
    }
}
