/*
 * Read-only view over one ItemDefinition for client code. Besides the basic fields, it exposes the
 * known custom properties (usage, economics, placement, build costs, decoration) by looking each
 * up in AdditionalData under its component class name. Flags derived from optional properties fall
 * back to false or null when the property is absent.
 */
using CALVAREN.EntryPoints;
using CALVAREN.Items.Definition;
using CALVAREN.WorldMap;
using Moonfrost.Items.Components;

namespace CALVAREN.Items.Data
{
    /// <summary>
    /// Class used by clients to conveniently gain access to item definitions
    /// </summary>
    public class ItemAccessor
    {
        protected ItemDefinition _itemDefinition;
        protected string _name = string.Empty;
        protected string _description = string.Empty;


        public ItemAccessor(ItemDefinition itemDefinition)
        {
            _itemDefinition = itemDefinition;
        }

        /// <summary>
        /// Every accessor reports the same order index, 0.
        /// </summary>
        public int OrderIndex => 0;

        /// <summary>
        /// Looks the property up by name in the definition's AdditionalData and casts what it
        /// wraps. An absent name gives null. A wrapped object of another type makes the cast throw.
        /// </summary>
        public TProp GetCustomProperty<TProp>(string componentName) where TProp : ICustomItemProperty
        {
            var comp = _itemDefinition.AdditionalData.GetProperty(componentName);
            return (TProp) comp?.CustomItemProperty;
        }

        #region Known types accessors

        public AdditionalData AdditionalData => _itemDefinition.AdditionalData;
        /// <summary>
        /// The lookup keys are the names of the component classes, not of the definition types they
        /// return.
        /// </summary>
        public UsageDefinition Usage => GetCustomProperty<UsageDefinition>(nameof(UsageDefinitionComponent));
        public EconomicsDefinition Economics => GetCustomProperty<EconomicsDefinition>(nameof(EconomicsDefinitionComponent));
        public PlacementDefinition Placement => GetCustomProperty<PlacementDefinition>(nameof(PlacementDefinitionComponent));
        public BuildModeCostsDefinition BuildModeCosts => GetCustomProperty<BuildModeCostsDefinition>(nameof(BuildModeCostsDefinitionComponent));
        public DecorationDefinition BaseDecoration => GetCustomProperty<DecorationDefinition>(nameof(DecorationDefinitionComponent));

        #endregion

        #region Basic accessors

        /// <summary>
        /// The underlying definition of the accessor
        /// </summary>
        public ItemDefinition Definition => _itemDefinition;

        /// <summary>
        /// The definition's Id
        /// </summary>
        public string Id => _itemDefinition.Id;

        /// <summary>
        /// The definition's GroupId
        /// </summary>
        public string GroupId => _itemDefinition.GroupId;


        /// <summary>
        /// The definition's RarityId
        /// </summary>
        public string RarityId => _itemDefinition.Rarity;

        public int MaxStackSize => _itemDefinition.MaxStackSize;
        public bool IsStackable => _itemDefinition.IsStackable;
        
        /// <summary>
        /// Each usage flag reads false when the item has no UsageDefinition.
        /// </summary>
        public bool IsPlaceable => Usage?.IsPlaceable ?? false;
        public bool IsPreventUsageAboveBelow => Usage?.IsPreventUsageAboveBelow ?? false;
        public bool BlockMovementOnUse => Usage?.BlockMovementOnUse ?? false;
        public bool BlockRotationOnUse => Usage?.BlockRotationOnUse ?? false;
        public bool IsContinuous => Usage?.IsContinuous ?? false;

        /// <summary>
        /// Unlike the neighbouring accessors, this dereferences Economics without a fallback.
        /// </summary>
        public uint ItemSellValue => Economics.ItemSellValue;

        public AreaShape AreaShape => Placement?.AreaShape;
        public bool TargetsGround => Placement?.TargetsGround ?? false;

        #endregion
    }
}
