/*
 * Gives a static item health that drops as damage arrives and destroys the item at zero. Each
 * damage entry is scaled by the multiplier of its matching resistance entry; the summed change
 * either triggers destruction, publishing ItemDestroyedEventArgs on the event bus, or fires the
 * one damage trigger whose MaxFraction band covers the share of max health just lost. The item
 * itself can never be used.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Items;
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using UnityEngine;
using UnityEngine.Events;

namespace Moonfrost.Items.Components
{
    public class DamageReceptionComponent : ItemComponent<StaticItem, ITarget>, IItemComponent, IDefinitiveItemComponent
    {
        [SerializeField]
        private ClientDamageReceptionData _damageReceptionData = new ClientDamageReceptionData();

        [SerializeField, Tooltip("When damage is received, the event with the lowest MaxFraction value that is more than the fraction of max health removed by this damage will be triggered")]
        private List<DamageDealtTrigger> _damageDealtTriggers = new List<DamageDealtTrigger>();

        [SerializeField]
        private bool _disableCollidersOnDestroy = true;

        /// <summary>
        /// Colliders under the owner, captured in Initialise and disabled on destruction when
        /// _disableCollidersOnDestroy is set.
        /// </summary>
        private Collider[] _collidersCache;

        public UnityEvent OnDamageReceived;
        public UnityEvent OnZeroHealthReached;

        public string ComponentName => nameof(DamageReceptionComponent);
        
        public override void Initialise()
        {
            base.Initialise();

            _collidersCache = _owner.gameObject.GetComponentsInChildren<Collider>();
            // Health starts at MaxHealth on each Initialise, overwriting any value applied before
            // it.
            _damageReceptionData.Health = _damageReceptionData.MaxHealth;
            // Sorting ascending lets InvokeDamageEvent take the first match as the lowest
            // qualifying MaxFraction.
            _damageDealtTriggers.Sort((x, y) => x.MaxFraction.CompareTo(y.MaxFraction));
        }

        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            return false;
        }

        public float CalculateDamage(DamageDealer damageDealer, DamageDealerEntry[] allDamage)
        {
            float totalDamage = 0;

            // Example: entries Fire 10 and Frost 5 against resistances Fire ×0.5 and Frost ×2 give
            // 5 + 10 = 15; a type with no resistance entry adds nothing.
            foreach (var damage in allDamage)
            {
                // An entry with an empty damage type id is logged as an error and skipped.
                if (damage.DamageTypeId == "")
                {
                    Debug.LogError($"Attempted to handle undefined damage type by {gameObject}", gameObject);
                    continue;
                }

                var entryResistanceIndex = _damageReceptionData.ResistanceEntries.ToList().FindIndex(x => x.DamageTypeId == damage.DamageTypeId);
                if (entryResistanceIndex < 0)
                {
                    continue;
                }
                
                totalDamage += _damageReceptionData.ResistanceEntries[entryResistanceIndex].DamageMultiplier
                               * damage.Amount;
            }

            return totalDamage;
        }
        
        public void ReceiveDamage(DamageDealer damageDealer, DamageDealerEntry[] allDamage)
        {
            var totalDamage = this.CalculateDamage(damageDealer, allDamage);
            ChangeHealthTotal(damageDealer, -totalDamage);
        }

        private void ChangeHealthTotal(DamageDealer damageDealer, float delta)
        {
            // Once destruction is scheduled further damage is ignored, so destruction and its
            // event happen only once.
            if (_owner.IsDestructionScheduled)
            {
                return;
            }

            var newHealth = _damageReceptionData.Health + delta;

            // A change too small for Mathf.Approximately leaves health untouched and fires no
            // event.
            if (Mathf.Approximately(_damageReceptionData.Health - newHealth, 0.0f))
            {
                return;
            }
            
            _damageReceptionData.Health = newHealth;

            // Zero or negative health fires OnZeroHealthReached, publishes the destruction event,
            // schedules destruction with the configured delays and optionally disables colliders,
            // in that order.
            if (_damageReceptionData.Health <= 0)
            {
                OnZeroHealthReached.Invoke();
                var destructionParameters = new DestructionParameters(_damageReceptionData.DestructionDelay, 
                    _damageReceptionData.DestructionEventDelay,
                    damageDealer);
                
                Moonfrost.Services.ServiceLocator.Active.Get<EventBus>().Publish(new GameEvent.ItemDestroyedEventArgs(damageDealer, _owner));
                _owner.Destroy(destructionParameters);
                if (_disableCollidersOnDestroy)
                {
                    DisableColliders();
                }
            }
            else
            {
                // Example: MaxHealth 100 and 30 damage give 0.3, which fires the 0.5 trigger when
                // the triggers are 0.25, 0.5 and 1.0.
                InvokeDamageEvent(Mathf.Abs(delta / _damageReceptionData.MaxHealth));
            }
        }

        private void InvokeDamageEvent(float fraction)
        {
            if (_damageDealtTriggers == null || _damageDealtTriggers.Count == 0)
            {
                return;
            }

            foreach (var trigger in _damageDealtTriggers)
            {
                // Equality matches too; a fraction above every MaxFraction fires nothing.
                if (trigger.MaxFraction >= fraction)
                {
                    trigger.OnDamageReceived.Invoke();
                    return;
                }
            }
        }

        private void DisableColliders()
        {
            if (_collidersCache == null)
            {
                return;
            }
            
            foreach (var col in _collidersCache)
            {
                col.enabled = false;
            }
        }

        public ICustomItemProperty GetPropertyDefinition()
        {
            return this._damageReceptionData;
        }

        public void ApplyProperty(ICustomItemProperty property)
        {
            this._damageReceptionData = (ClientDamageReceptionData)property;
        }

        [System.Serializable]
        public class DamageDealtTrigger
        {
            [SerializeField]
            private float _maxFraction = 1.0f;

            public float MaxFraction => _maxFraction;
            public UnityEvent OnDamageReceived;
        }
    }
}
