/*
 * Item component that plays a screen shake after any use that leaves its item's durability at
 * exactly zero.
 */
using CALVAREN.Items.Data;
using Moonfrost.Items;
using Moonfrost.Items.Components;
using Moonfrost.UI.Structures;
using Moonfrost.UI.Behaviour;
using UnityEngine;

namespace Moonfrost.UI
{
    [RequireComponent(typeof(IDurabilityProvider))]
    public class WearoutCameraShakeComponent : ItemComponent<EquippableItem, ITarget>
    {
        [SerializeField]
        [Tooltip("Optional. Set only when multiple Providers on GameObject")]
        private IDurabilityProvider _durabilityProvider;
        [SerializeField] private ShakeDataAsset _shakeData;
        [SerializeField] private float _delay;

        private ShakeTrigger _trigger;

        protected override void Awake()
        {
            base.Awake();
            _trigger = new ShakeTrigger(_shakeData, _delay, transform);

            // Falls back to the first IDurabilityProvider on this GameObject when none is
            // assigned.
            if (_durabilityProvider == null)
                _durabilityProvider = GetComponent<IDurabilityProvider>();
        }

        public override void PostUse()
        {
            // Compared with exact equality, so only a value of 0 triggers the shake, and it plays
            // after every use that ends at zero.
            if (_durabilityProvider.DurabilityLeft == 0)
            {
                _trigger.TriggerScreenShake();
            }
        }
    }
}
