using CALVAREN.RandomChoice.Data;
using Newtonsoft.Json;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace CALVAREN.Items.LootItems
{
    [System.Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public class RarityExtraYieldData : IExtraYieldData
    {
        [MFAttributes.StaticDataId("Valmedex.Items.Data.RarityDefinition")]
        [SerializeField,JsonProperty] private string _rarity;
        [SerializeField, Tooltip("Multiplies weight values on drops that contain this item"), JsonProperty]
        private float _weightMultiplier = 1;
        [SerializeField,
         Tooltip("Chance to get an extra yield of this item. Expressed in percentage, 100 = 100% chance."),
         JsonProperty]
        
        private float _extraYieldChance = 100;

        float _dropMultiplier = 1;

        public RarityExtraYieldData(){}

        [JsonConstructor]
        public RarityExtraYieldData(string _rarity, float _weightMultiplier, float _extraYieldChance)
        {
            this._rarity = _rarity;
            this._weightMultiplier = _weightMultiplier;
            this._extraYieldChance = _extraYieldChance;
        }
        
        public string Object => _rarity;
        public float WeightMultiplier => _weightMultiplier;
        public float ExtraYieldChance => _extraYieldChance;
        public float DropMultiplier => _dropMultiplier;

        public void Add(IExtraYieldData yieldData)
        {
            _weightMultiplier *= yieldData.WeightMultiplier;
            _extraYieldChance *= yieldData.ExtraYieldChance / 100f;
            _dropMultiplier+=yieldData.DropMultiplier - 1;
        }

        public IExtraYieldData Clone()
        {
            return CloneRarity();
        }

        public RarityExtraYieldData CloneRarity()
        {
            return new RarityExtraYieldData(_rarity, _weightMultiplier, _extraYieldChance);
        }
    }
}
