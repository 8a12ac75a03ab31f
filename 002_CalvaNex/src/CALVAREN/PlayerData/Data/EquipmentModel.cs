/*
 * Converts equipment data into a serializable array of named item slots, with one entry per
 * equipment slot and per cosmetic slot. It then hands back the dictionary form of that array.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Serialisation.Helpers;
using CALVAREN.Items.Container;

namespace CALVAREN.PlayerData.Data
{
    [Serializable]
    public class EquipmentModel
    {
        public StringItemArray equipmentItemArray = new StringItemArray();
        
        public EquipmentModel(EquipmentData equipment)
        {
            // These ten strings are the keys each slot is stored under, so renaming one changes
            // the key that slot is written to.
            equipmentItemArray.items = new DictionaryItemSlot[]
            {
                new ("head", equipment.Head),
                new ("torso", equipment.Torso),
                new ("legs", equipment.Legs),
                new ("shoes", equipment.Shoes),
                new ("accessories", equipment.Accessories),
                new ("headCosmetics", equipment.HeadCosmetics),
                new ("torsoCosmetics", equipment.TorsoCosmetics),
                new ("legsCosmetics", equipment.LegsCosmetics),
                new ("shoesCosmetics", equipment.ShoesCosmetics),
                new ("accessoriesCosmetics", equipment.AccessoriesCosmetics)
            };
        }
        
        public Dictionary<string, ItemSlotModel> RetrieveModelDictionary()
        {
            return equipmentItemArray.RetrieveDictionary();
        }
    }
}
