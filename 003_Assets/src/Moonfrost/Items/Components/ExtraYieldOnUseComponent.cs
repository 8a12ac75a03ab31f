/*
 * Holds extra yield data that other code reads through ExtraYield; the component adds no use
 * behaviour of its own and only exchanges that data as a custom item property, replacing it on
 * ApplyProperty.
 */
using CALVAREN.Items;
using CALVAREN.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class ExtraYieldOnUseComponent : ItemComponent<EquippableItem, ITarget>, IDefinitiveItemComponent
    {
        [SerializeField]
        private CALVAREN.Items.Data.ExtraYieldData _extraYield;

        public CALVAREN.Items.Data.ExtraYieldData ExtraYield => _extraYield;
        public string ComponentName => nameof(ExtraYieldOnUseComponent);

        public void ApplyProperty(ICustomItemProperty property)
        {
            _extraYield = (CALVAREN.Items.Data.ExtraYieldData)property;
        }

        public ICustomItemProperty GetPropertyDefinition()
        {
            return _extraYield;
        }
    }
}
