namespace Moonfrost.Items.Components
{
    using Moonfrost.Tags;
    using Moonfrost.WorldMap;
    using UnityEngine;

    public class WateringComponent : GroundEffectComponent<BaseItem, IAreaStatus>, IItemComponent
    {
        [SerializeField]
        private PhysicalStateTag _wateredState;

        protected override bool CanBeUsedOn(IAreaStatus area)
        {
            return m_conditions.Evaluate(area);
        }

        bool IItemComponent.TargetedUsageCall => true;

       
        protected override void ApplyOnTile(IAreaStatus area)
        {
            area.AddTag(_wateredState);
        }
    }
}
