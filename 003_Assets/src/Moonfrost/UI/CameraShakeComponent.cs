/*
 * Item component that plays a screen shake after its item is used, either after every use or only
 * after successful uses, as set by _onlyOnSuccess.
 */
using Moonfrost.Items;
using Moonfrost.Items.Components;
using Moonfrost.UI.Structures;
using Moonfrost.UI.Behaviour;
using UnityEngine;

namespace Moonfrost.UI
{
    public class CameraShakeComponent : ItemComponent<BaseItem, ITarget>
    {
        [SerializeField] private bool _onlyOnSuccess = true;
        [SerializeField] private ShakeDataAsset _shakeData;
        [SerializeField] private float _delay;

        private ShakeTrigger _trigger;

        protected override void Awake()
        {
            base.Awake();
            // Built once from the serialized shake data, delay and this transform, so changing
            // those fields after Awake has no effect on the trigger.
            _trigger = new ShakeTrigger(_shakeData, _delay, transform);
        }

        public override void PostUse()
        {
            base.PostUse();

            bool success = _owner.GetUseResult();

            if (!_onlyOnSuccess)
            {
                _trigger.TriggerScreenShake();
                return;
            }
            if (success)
            {
                _trigger.TriggerScreenShake();
            }
        }
    }
}
