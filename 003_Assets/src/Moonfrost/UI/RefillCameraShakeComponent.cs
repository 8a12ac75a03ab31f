/*
 * Item component that plays a screen shake whenever its charge provider reports a value of exactly
 * zero. It checks on each charge-change notification and again each time the item's use is
 * validated.
 */
using CALVAREN.Items.Data;
using Moonfrost.Items;
using Moonfrost.Items.Components;
using Moonfrost.UI.Structures;
using Moonfrost.UI.Behaviour;
using UnityEngine;

namespace Moonfrost.UI
{
    [RequireComponent(typeof(IChargeProvider))]
    public class RefillCameraShakeComponent : ItemComponent<EquippableItem, ITarget>
    {
        [SerializeField]
        [Tooltip("Optional. Set only when multiple Providers on GameObject")]
        private IChargeProvider _chargeProvider;
        [SerializeField] private ShakeDataAsset _shakeData;
        [SerializeField] private float _delay;

        private ShakeTrigger _trigger;

        protected override void Awake()
        {
            base.Awake();
            _trigger = new ShakeTrigger(_shakeData, _delay, transform);

            // Falls back to the first IChargeProvider on this GameObject when none is assigned.
            if (_chargeProvider == null)
                _chargeProvider = GetComponent<IChargeProvider>();

            // Subscribed once in Awake, so the provider must be resolvable by then.
            _chargeProvider.Subscribe(OnChargeChange);
        }

        public override bool IsUseValid(IItemUser user, ITarget target)
        {
            Debug.LogWarning($"PRE USE VALID {_chargeProvider.Value}");
            // Runs the zero check before base validation, so a shake plays on every validity check
            // while the charge is zero, whatever the result.
            OnChargeChange();
            
            return base.IsUseValid(user, target);
        }
        
        private void OnChargeChange()
        {
            Debug.LogWarning(_chargeProvider.Value);
            
            if (_chargeProvider.Value == 0)
            {
                _trigger.TriggerScreenShake();
            }
        }

    }
}
