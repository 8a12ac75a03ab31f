/*
 * Holds client equipment data: the slot an item occupies and the prefab shown on the character.
 * Apply copies both from a variation. GetStringDefinition and ConfigureFromStringDefinition
 * convert them to and from a slotNumber.prefabGuid string.
 */
using CALVAREN.Items.Data;
using Newtonsoft.Json;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Items.Data
{
    /// <summary>
    /// Class containing equipment data for the items in the game
    /// Serializable for creating variations and the custom serialisation
    /// </summary>
    [Serializable]
    public class ClientEquipmentDefinition : EquipmentDefinition
    {
        [field: SerializeField]
        public SlotType Slot { get; private set; }

        [JsonConverter(typeof(EquippableItemReferenceConverter))]
        public AssetReferenceT<EquippableItem> characterPrefab;

        public ClientEquipmentDefinition()
        {
        }

        [JsonConstructor]
        public ClientEquipmentDefinition(SlotType slot)
        {
            Slot = slot;
        }

        /// <summary>
        /// The variation must be a ClientEquipmentDefinition, or the cast gives null and reading
        /// equip.Slot throws.
        /// </summary>
        public override void Apply(ICustomItemProperty variation)
        {
            base.Apply(variation);
            ClientEquipmentDefinition equip = variation as ClientEquipmentDefinition;
            Slot = equip.Slot;
            characterPrefab = equip.characterPrefab;
        }

        /// <summary>
        /// The base class parses the same string first. For 2.abc the slot becomes (SlotType)2 and
        /// the prefab GUID abc. A string without a dot throws when the second part is read.
        /// </summary>
        public override void ConfigureFromStringDefinition(string definition)
        {
            base.ConfigureFromStringDefinition(definition);
            string[] splitString = definition.Split('.');

            Slot = (SlotType)int.Parse(splitString[0]);
            characterPrefab = new(splitString[1]);
        }

        /// <summary>
        /// When no prefab is set the string ends at the dot, which reads back as a reference with
        /// an empty GUID rather than null.
        /// </summary>
        public override string GetStringDefinition()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append((int)Slot);
            stringBuilder.Append('.');

            // Prefab
            if (characterPrefab != null)
            {
                stringBuilder.Append(characterPrefab.AssetGUID);
            }

            return stringBuilder.ToString();
        }
    }
}
