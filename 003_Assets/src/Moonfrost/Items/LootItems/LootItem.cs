/*
 * A dropped item in the world that launches on spawn, waits out a pickup delay, and can then be
 * collected instantly or pulled toward an attract point. Initialise resets per-spawn state, which
 * makes it fit for pooled reuse. It starts the launch coroutine and the async VFX load, and
 * schedules the spawn sound. Both pickup paths set _isPickedUp before handing the item to the
 * IItemUser, blocking re-entry, and clear it if the user rejects the item. A successful pickup
 * publishes an event, plays a sound, removes the VFX and raises OnConsumed, which the loader uses
 * to return the item to its pool.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.AudioSystem;
using Moonfrost.Character;
using Moonfrost.Common.ObjectPooling;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using Moonfrost.VFX;
using System.Collections;
using UnityEngine;

namespace Moonfrost.Items.LootItems
{
    public class LootItem : BaseThing, ITarget, ISelectableTarget, IPoolableComponent
    {
        public delegate void Consumed(LootItem lootItem);
        public event Consumed OnConsumed;


        [SerializeField]
        private Rigidbody m_rigidbody;
        [SerializeField]
        private Collider m_collider;
        [SerializeField]
        private SphereCollider m_interactionCollider;
        [SerializeField]
        [Tooltip("For how long after being spawned the item remains static and doesn't initiate auto-pickup?")]
        private float m_pickupTimer = 0.5f;
        [SerializeField]
        [Header("Pooling")]
        private bool _useObjectPool;
        [SerializeField]
        private int _startingCapacity = 5;
        [SerializeField]
        private int _maxCapacity = 10;

        private LootConfig _lootConfig;
        private RarityDefinition _rarityDefinition;
        private int _quantity;
        private ClientItemAccessor _definition;
        private float _spawnTime;
        private bool _isPickedUp;
        private VFXComponent _vfx;

        public ClientItemAccessor Definition => _definition;
        public Vector3 Position => gameObject.transform.position;
        public bool UseObjectPool => _useObjectPool;
        public int PoolStartingCapacity => _startingCapacity;
        public int PoolMaxCapacity => _maxCapacity;

        /// <summary>
        /// With a spawn at 10s, a 0.3s audio delay and a 0.5s timer, _spawnTime is 10.3 and the
        /// item becomes ready at 10.8s.
        /// </summary>
        public bool IsReady()
        {
            return Time.timeSinceLevelLoad - _spawnTime >= m_pickupTimer;
        }

        public float GetTimeToBeReady()
        {
            // This value goes negative once the item is ready. AutoPickup waits this many seconds
            // before attracting the item.
            return _spawnTime + m_pickupTimer - Time.timeSinceLevelLoad;
        }

        public void Initialise(LootConfig lootConfig, ClientItemAccessor definition, RarityDefinition rarityDefinition, int quantity)
        {
            _definition = definition;
            _lootConfig = lootConfig;
            _isPickedUp = false;
            _rarityDefinition = rarityDefinition;
            _quantity = quantity;

            var delayAudioBy = _rarityDefinition.RarityAudioDelay;
            // The spawn time is pushed forward by the rarity's audio delay, so the pickup delay
            // counts from when the spawn sound plays.
            _spawnTime = Time.timeSinceLevelLoad + delayAudioBy;

            StartCoroutine(LaunchLootItemRoutine());
            CreateParticleSystem().Forget();

            // InitialiseDelayed runs after the same delay, so the spawn sound lines up with the
            // shifted spawn time.
            Invoke(nameof(InitialiseDelayed), delayAudioBy);
        }

        public void CleanUp()
        {
            Puppet.CleanUp();
        }

        public void SetPickupRadius(float radius)
        {
            if (m_interactionCollider == null)
            {
                return;
            }

            m_interactionCollider.radius = radius;
        }

        public void PickupInstant(IItemUser itemUser)
        {
            // All three checks run before the flag is set, so a refused call leaves the item
            // untouched.
            if (!IsReady() || _isPickedUp || !itemUser.CanPickupItem(_definition, _quantity))
            {
                return;
            }

            _isPickedUp = true;
            var wasPickedUp = TryPickup(itemUser);
            if (!wasPickedUp)
            {
                // The user may still refuse the item after CanPickupItem. Clearing the flag lets a
                // later attempt succeed.
                _isPickedUp = false;
            }
        }

        public void PickupAttract(IItemUser itemUser, Transform attractPoint, float travelTime)
        {
            if (!IsReady() || _isPickedUp || !itemUser.CanPickupItem(_definition, _quantity))
            {
                return;
            }

            _isPickedUp = true;
            StartCoroutine(AttractAndPickupRoutine(itemUser, attractPoint, travelTime));
        }

        private void InitialiseDelayed()
        {
            var audio = ServiceLocator.Active.Get<AudioManager>();
            audio.PlaySFX(_rarityDefinition.SpawnAudioConfig, null);
        }

        private IEnumerator AttractAndPickupRoutine(IItemUser itemUser, Transform attractPoint, float travelTime)
        {
            // Kinematic, with gravity and the solid collider off, so physics does not fight the
            // manual position updates below.
            SetPhysics(true, true);

            var startTime = Time.timeSinceLevelLoad;
            var startPos = transform.position;

            // Each frame the item is lerped from where it started toward the attract point's
            // current position, so it follows a moving target. With 0.5s of travel, it is halfway
            // after 0.25s.
            while (startTime + travelTime > Time.timeSinceLevelLoad)
            {
                var normalisedTime = Mathf.InverseLerp(startTime, startTime + travelTime, Time.timeSinceLevelLoad);
                transform.position = Vector3.Lerp(startPos, attractPoint.position, normalisedTime);
                yield return null;
            }

            var wasPickedUp = TryPickup(itemUser);
            if (!wasPickedUp)
            {
                _isPickedUp = false;
                // On failure the grounded physics state is restored, so the item falls from
                // wherever the pull left it.
                SetPhysics(false, false);
            }
        }

        private bool TryPickup(IItemUser itemUser)
        {
            if (!itemUser.PickUpItem(_definition, _quantity))
            {
                return false;
            }

            // The event, sound, VFX removal and OnConsumed happen only after PickUpItem accepts
            // the item.
            ServiceLocator.Active.Get<EventBus>().Publish(new GameEvent.ItemPickedUpEventArgs(Definition, _quantity));

            if (_rarityDefinition.PickupAudioConfig != null)
            {
                var audio = ServiceLocator.Active.Get<AudioManager>();
                audio.PlaySFX(_rarityDefinition.PickupAudioConfig, null);
            }

            // The VFX was parented to this object in CreateParticleSystem; destroying it here
            // keeps it from staying attached to the item after it is consumed.
            if (_vfx != null)
            {
                _vfx.Destroy();
                _vfx = null;
            }

            // Raised last, after the VFX is gone, because a listener may return the item to its
            // pool.
            OnConsumed?.Invoke(this);
            return true;
        }

        private IEnumerator LaunchLootItemRoutine()
        {
            SetPhysics(false, true);

            // Integer Range yields a whole-degree yaw from -180 up to 179. The puppet is
            // counter-rotated so its visual facing stays fixed while the launch direction varies.
            var randomRotation = new Vector3(0, Random.Range(-180, 180), 0);
            transform.localEulerAngles = randomRotation;

            if (Puppet != null)
            {
                Puppet.transform.localEulerAngles = Vector3.zero - randomRotation;
            }

            // The launch velocity is the randomized forward plus the configured force, scaled per
            // axis by rarity. For example, forward (1,0,0), force (0,3,0) and multiplier (2,1,2)
            // give (2,3,0).
            var ups = transform.forward + _lootConfig.LootSpawnForce;
            ups.x *= _rarityDefinition.RarityDropRadiusMultiplier.x;
            ups.y *= _rarityDefinition.RarityDropRadiusMultiplier.y;
            ups.z *= _rarityDefinition.RarityDropRadiusMultiplier.z;

            m_rigidbody.AddForce(ups, ForceMode.VelocityChange);
            // Gravity and the solid collider stay off for this delay, so the item rises freely
            // before settling.
            yield return new WaitForSeconds(_lootConfig.LootSpawnGravityDelay);

            SetPhysics(false, false);

            var downs = _lootConfig.LootSpawnExtraDownForce;
            downs.x *= _rarityDefinition.RarityDropDownForceMultiplier.x;
            downs.y *= _rarityDefinition.RarityDropDownForceMultiplier.y;
            downs.z *= _rarityDefinition.RarityDropDownForceMultiplier.z;

            m_rigidbody.AddForce(downs, ForceMode.Acceleration);
        }

        private async UniTaskVoid CreateParticleSystem()
        {
            var vfx = VFXSystemInitializer.system;

            // A pooled item may still hold the VFX from an earlier spawn, which is destroyed
            // before the new one loads.
            if (_vfx != null)
            {
                _vfx.Destroy();
            }

            _vfx = await vfx.PlayVFX(_rarityDefinition.RarityVfx);

            var vfxTransform = _vfx.transform;
            vfxTransform.parent = transform;
            vfxTransform.position = transform.position;
            vfxTransform.rotation = transform.rotation;
        }

        private void SetPhysics(bool isKinematic, bool freeFloating)
        {
            // When freeFloating is set, both gravity and the solid collider are turned off. The
            // interaction collider is a separate field and is not touched here.
            m_rigidbody.isKinematic = isKinematic;
            m_rigidbody.useGravity = !freeFloating;
            m_collider.enabled = !freeFloating;
        }
    }
}
