/*
 * Holds the charge restoration data, whose ChargeKey it exposes, and exchanges that data as a
 * custom item property; an incoming property that is not a ClientChargeRestorationData makes the
 * cast throw. Use permission is left entirely to the base rules.
 */
using CALVAREN.Items;
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class ChargeRestorationComponent : ItemComponent<StaticItem, ITarget>, IItemComponent, IDefinitiveItemComponent
    {
        [SerializeField]
        private ClientChargeRestorationData _chargeRestorationData;

        public string ChargeKey { get => _chargeRestorationData.ChargeKey; private set => _chargeRestorationData.ChargeKey = value; }
        public string ComponentName => nameof(ChargeRestorationComponent);
        
        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            return base.CanBeUsed(user, target);
        }

        public void ApplyProperty(ICustomItemProperty property)
        {
            _chargeRestorationData = (ClientChargeRestorationData)property;
        }

        public ICustomItemProperty GetPropertyDefinition()
        {
            return _chargeRestorationData;
        }
    }
}
