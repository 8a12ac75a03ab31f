/*
 * Drives a pet's NavMesh movement each frame: it wanders to random free tiles nearby, follows a
 * called target for a while, and darts aside when the player's character enters its trigger.
 * Update waits for a map and does nothing while an interaction holds the pet. Otherwise it picks a
 * destination, turns the pet in 45-degree steps, sets speed, and advances the follow and idle
 * timers once the pet has arrived.
 */
using MFAttributes;

using Moonfrost.Character;
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Services;
using Moonfrost.WorldMap;

using CALVAREN.WorldMap.Grid;


using UnityEngine;
using UnityEngine.AI;

using Space = Moonfrost.WorldMap.Space;
namespace Moonfrost.Creatures
{
    [RequireComponent(typeof(NavMeshAgent))]
    public class Pet : Creature
    {
        [SerializeField] private int m_idleWalkDistance = 5;
        [SerializeField] private float m_minIdleTime = 3;
        [SerializeField] private float m_maxIdleTime = 10;

        [SerializeField] private float m_followTime = 4;
        [SerializeField] private float m_followDistance = 1.5f;
        [SerializeField] private float m_catchupDistance = 2;

        [SerializeField] private float m_idleSpeed = 3.5f;
        [SerializeField] private float m_catchupSpeed = 6;

        private Vector3? _target;
        private Transform _followTarget;

        private float _remainingIdleTimer;
        private float _remainingFollowTimer;

        /// <summary>
        /// Set when an interaction command is created; any non-null value halts Update.
        /// </summary>
        public IItemUser LockedByInteraction;

        private CharacterMaster _characterMaster;

        protected override void Start()
        {
            base.Start();
           
            _characterMaster = ServiceLocator.Active.Get<CharacterMaster>();
        }

        protected override void Update()
        {
            if (_mapLoader == null)
            {
                _mapLoader = ServiceLocator.Active.Get<MapLoader>();
            }

            if (!_mapLoader.MapToUse)
            {
                return;
            }

            if (LockedByInteraction != null)
            {
                return;
            }

            UpdateModules();

            // if we are catching up to the player
            if (_followTarget)
            {
                _target = _followTarget.position;
                // if we are too far away from them, 
                if ((transform.position - _followTarget.position).sqrMagnitude > m_followDistance * m_followDistance)
                {
                    // Offsets sideways by m_followDistance toward whichever side of the target,
                    // right or left, is nearer the pet, so the pet stands beside the target rather
                    // than on it.
                    _target += ((_followTarget.position + _followTarget.right) - transform.position).sqrMagnitude > ((_followTarget.position - _followTarget.right) - transform.position).sqrMagnitude
                            ? -_followTarget.right * m_followDistance
                            : _followTarget.right * m_followDistance;
                }

                SetDestination(_target.Value);
            }

            // A null target, as at start or after the idle wait runs out, triggers a fresh idle
            // pick. If no tile is found, the pick is retried next frame.
            if (_target == null)
            {
                ChooseIdleTarget();
                if (_target != null)
                {
                    SetDestination(_target.Value);
                }
            }

            // add logic for turning around to face the target
            if (_agent.desiredVelocity.magnitude > 0)
            {
                transform.rotation = Quaternion.LookRotation(
                    ToolsMath.SnapDirXZ(_agent.desiredVelocity.normalized, 45f),
                    Vector3.up);
            }
            else
            {
                // At rest, snaps the current yaw to the nearest multiple of 45 degrees; 100
                // degrees becomes 90.
                float currentY = Mathf.Round(transform.localEulerAngles.y / 45) * 45;
                transform.rotation = Quaternion.Euler(0f, currentY, 0f);
            }

            if (_followTarget)
            {
                _agent.speed = m_catchupSpeed;
            }
            else
            {
                _agent.speed = m_idleSpeed;
            }

            if (_agent.remainingDistance > _agent.stoppingDistance)
            {
                return;
            }

            // The follow time counts down only while the pet is at its destination, so
            // m_followTime measures time spent beside the target, not travel time.
            if (_followTarget && _remainingFollowTimer <= 0)
            {
                _followTarget = null;
            }
            else if (_followTarget)
            {
                _remainingFollowTimer -= Time.deltaTime;
            }

            // A timer at or below zero is refilled with a random wait between m_minIdleTime and
            // m_maxIdleTime. When a running wait crosses zero, the target is cleared so the next
            // frame picks a new idle tile.
            if (_remainingIdleTimer <= 0)
            {
                ResetIdleTimer();
            }
            else
            {
                _remainingIdleTimer -= Time.deltaTime;
                if (_remainingIdleTimer <= 0)
                {
                    _target = null;
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject != _characterMaster.CharacterGameObject)
            {
                return;
            }

            Vector3 otherRight = other.transform.right;

            // Flips the side vector when the character's left point is nearer the pet, so
            // otherRight ends up pointing toward the side the pet is on.
            if ((other.transform.right	 + other.transform.position - transform.position).sqrMagnitude
                > (-other.transform.right + other.transform.position - transform.position).sqrMagnitude)
            {
                otherRight *= -1;
            }

            // Moves 3 units from the pet's position along the character's forward plus that side,
            // at three times idle speed.
            _target = transform.position + (other.transform.forward + otherRight).normalized * 3.0f;
            _agent.speed = m_idleSpeed * 3;
            ResetIdleTimer();
            SetDestination(_target.Value);
        }

        private void ResetIdleTimer()
        {
            _remainingIdleTimer = CALVAREN.RandomChoice.SeededRandom.GetRange(m_minIdleTime, m_maxIdleTime);
        }

        /// <summary>
        /// Snaps the target to a terrain grid cell, then sends the agent to an unoccupied ground
        /// tile within m_idleWalkDistance and records that tile as Container. If no such tile
        /// exists, it logs an error and keeps the current destination.
        /// </summary>
        private void SetDestination(Vector3 target)
        {
            GridTerrainCoordinate targetTile = target.WorldToTerrainGrid();

            Moonfrost.WorldMap.Space tile = _mapLoader.MapToUse.FindUnoccupiedGroundNearby(targetTile.ToVector3(), m_idleWalkDistance);

            if (tile == null)
            {
                Debug.LogError($"Failed to find a free tile for {this}", gameObject);
                return;
            }

            Container = tile;
            _agent.SetDestination(tile.Position);
        }

        private void ChooseIdleTarget()
        {
            // Idle targets are searched around the pet's own tile, so each wander step stays
            // within m_idleWalkDistance.
            GridTerrainCoordinate startTile = transform.position.WorldToTerrainGrid();

            Moonfrost.WorldMap.Space tile = _mapLoader.MapToUse.FindUnoccupiedGroundNearby(startTile.ToVector3(), m_idleWalkDistance);

            if (tile == null) return;

            TargetTile = tile;
            _target = tile.Position;
        }

        public void Call(Transform target)
        {
            // Update keeps steering toward this target until the follow time runs out at the
            // destination or OnMoving clears it.
            _followTarget = target;

            TargetTile = null;

            _remainingFollowTimer = m_followTime;
        }

        protected override void Interact(IItemUser sender)
        {
            base.Interact(sender);
            Debug.Log($"{this.gameObject} interacted with {sender}");
        }

        public override Command GetInteractionCommand(IItemUser sender)
        {
            // Locks the pet so Update stops moving it during the talk.
            LockedByInteraction = sender;
            return new TalkCommand(this);
        }

        protected override void OnMoving()
        {
            base.OnMoving();
            ResetIdleTimer();
            _followTarget = null;
        }
    }
}
