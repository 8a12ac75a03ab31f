/*
 * Item property grouping three extra-yield settings: per-item yields, per-rarity yields and a
 * yield quantity multiplier. Json.NET serializes its fields, and the constructor marked
 * JsonConstructor binds them by parameter name. Its string definition is empty and configuring
 * from a string does nothing. These settings therefore come from the inspector or from JSON, not
 * from the item's text definition.
 */
using Newtonsoft.Json;
using CALVAREN.Items.LootItems;
using CALVAREN.RandomChoice.Data;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [System.Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public class ExtraYieldData : ICustomItemProperty
    {
        [SerializeField, JsonProperty] private ItemExtraYieldDataCollection _specificItemExtraYield;
        [SerializeField, JsonProperty] private RarityExtraYieldDataCollection _rarityExtraYield;
        [SerializeField, JsonProperty] private YieldQuantityMultiplierData _yieldQuantityMultiplier;

        public ItemExtraYieldDataCollection SpecificItemExtraYield => _specificItemExtraYield;
        public RarityExtraYieldDataCollection RarityExtraYield => _rarityExtraYield;
        public YieldQuantityMultiplierData YieldQuantityMultiplier => _yieldQuantityMultiplier;

        public ExtraYieldData()
        {

        }

        [JsonConstructor]
        public ExtraYieldData(ItemExtraYieldDataCollection _specificItemExtraYield, RarityExtraYieldDataCollection _rarityExtraYield, YieldQuantityMultiplierData _yieldQuantityMultiplier)
        {
            this._specificItemExtraYield = _specificItemExtraYield;
            this._rarityExtraYield = _rarityExtraYield;
            this._yieldQuantityMultiplier = _yieldQuantityMultiplier;
        }

        public string GetStringDefinition()
        {
            return string.Empty;
        }

        public void ConfigureFromStringDefinition(string definition)
        {
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(ExtraYieldData));
        }
    }
}
