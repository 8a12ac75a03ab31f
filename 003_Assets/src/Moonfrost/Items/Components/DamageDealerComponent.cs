/*
 * Deals the configured damage entries to a target's damage reception component. Before use it
 * previews the damage with the same calculation the receiver applies, marking the use unsuccessful
 * when there is no receiver or the total is effectively zero; _failOnNoValidTarget decides whether
 * that case also blocks the use or still goes on to the base check.
 */
using CALVAREN.Items;
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class DamageDealerComponent : ItemComponent<EquippableItem, IDamageable>, IItemComponent, IDefinitiveItemComponent
    {
        [SerializeField]
        private ClientDamageDealerData _damageDealerData;

        [SerializeField]
        private bool _failOnNoValidTarget;
        
        private DamageReceptionComponent _target;
        private DamageDealer _damageDealer;
        
        public string ComponentName => nameof(DamageDealerComponent);
        
        public override bool CanBeUsed(IItemUser user, IDamageable target)
        {
            return base.CanBeUsed(user, target);
        }

        public override bool IsUseValid(IItemUser user, IDamageable target)
        {
            var receptionComponent = target?.DamageReceptionComponent;
            if (receptionComponent == null)
            {
                // Without _failOnNoValidTarget the use still proceeds to the base check although
                // marked unsuccessful, and Use will then do nothing.
                _owner.MarkUseAsSuccessful(false);
                if (_failOnNoValidTarget)
                {
                    return false;
                }
            }
            else
            {
                _damageDealer = new DamageDealer(_owner);
                var totalDamage = receptionComponent.CalculateDamage(_damageDealer, _damageDealerData.DamageDealerEntries);
                // Totals at or below Mathf.Epsilon, such as when no entry has a matching
                // resistance entry on the receiver, count as dealing no damage.
                if (totalDamage <= Mathf.Epsilon)
                {
                    _owner.MarkUseAsSuccessful(false);
                    if (_failOnNoValidTarget)
                    {
                        return false;
                    }
                }
            }

            return base.IsUseValid(user, target);
        }

        protected override void Use(IItemUser user, IDamageable target)
        {
            var receptionComponent = target?.DamageReceptionComponent;
            // Unity's overloaded null test also treats a destroyed receiver as missing.
            if (!receptionComponent)
            {
                return;
            }

            DamageDealer damageDealer = new DamageDealer(_owner);
            receptionComponent.ReceiveDamage(damageDealer, _damageDealerData.DamageDealerEntries);
        }

        public ICustomItemProperty GetPropertyDefinition()
        {
            return this._damageDealerData;
        }

        public void ApplyProperty(ICustomItemProperty property)
        {
            this._damageDealerData = (ClientDamageDealerData)property;
        }
    }
}
