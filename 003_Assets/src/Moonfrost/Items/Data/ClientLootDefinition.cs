/*
 * Holds client loot data: the loot prefab reference and whether dropped loot stacks. Apply copies
 * both, and they are converted to and from a prefabGuid.stackable string.
 */
using MFAttributes;
using CALVAREN.Items.Data;
using Moonfrost.Items.LootItems;
using Newtonsoft.Json;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Items.Data
{
    [Serializable]
    public class ClientLootDefinition : LootDefinition
    {
        /// <summary>
        /// This is the same key ClientItemAccessor.Loot uses to find this property.
        /// </summary>
        public const string PROPERTY_KEY = "LootDefinitionComponent";

        [JsonConverter(typeof(LootItemReferenceConverter))]
        public AssetReferenceT<LootItem> lootItem;

        public bool isLootStackable;

        /// <summary>
        /// The variation must be a ClientLootDefinition, or the cast yields null and the first read
        /// throws.
        /// </summary>
        public override void Apply(ICustomItemProperty variation)
        {
            base.Apply(variation);
            ClientLootDefinition loot = variation as ClientLootDefinition;
            lootItem = loot.lootItem;
            isLootStackable = loot.isLootStackable;
        }

        /// <summary>
        /// For abc.True the prefab GUID is abc and the loot stacks. bool.Parse accepts True or
        /// False in any case and throws on anything else.
        /// </summary>
        public override void ConfigureFromStringDefinition(string definition)
        {
            base.ConfigureFromStringDefinition(definition);
            string[] splitString = definition.Split('.');

            lootItem = new(splitString[0]);
            isLootStackable = bool.Parse(splitString[1]);
        }

        /// <summary>
        /// lootItem must be set, or reading its GUID throws.
        /// </summary>
        public override string GetStringDefinition()
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(lootItem.AssetGUID);
            stringBuilder.Append('.');
            stringBuilder.Append(isLootStackable);

            return stringBuilder.ToString();
        }
    }
}
