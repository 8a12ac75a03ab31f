using System;
using CALVAREN.Items.Container;
using CALVAREN.Serialisation;
using Newtonsoft.Json;

namespace CALVAREN.PlayerData.Data
{
    [Serializable]
    public class EquipmentData : IModelSerializable<EquipmentModel>, ISerializable
    {
   
        public ItemSlotModel Head;
        public ItemSlotModel Torso;
        public ItemSlotModel Legs;
        public ItemSlotModel Shoes;
        public ItemSlotModel Accessories;
        
        public ItemSlotModel HeadCosmetics;
        public ItemSlotModel TorsoCosmetics;
        public ItemSlotModel LegsCosmetics;
        public ItemSlotModel ShoesCosmetics;
        public ItemSlotModel AccessoriesCosmetics;

        public string SerializeJSON()
        {
            // Serializes the EquipmentModel built from this object, not the object itself.
            return JsonConvert.SerializeObject(GetSerializableModel());
        }

        public EquipmentModel GetSerializableModel()
        {
            return new EquipmentModel(this);
        }
        
    
        /// <summary>
        /// Every one of the ten keys must be present; the dictionary indexer throws
        /// KeyNotFoundException on a missing key, leaving the fields before it already overwritten.
        /// </summary>
        public void DeserializeFromModel(EquipmentModel model)
        {
            var dict = model.RetrieveModelDictionary();

            Head = dict["head"];
            Torso = dict["torso"];
            Legs = dict["legs"];
            Shoes = dict["shoes"];
            Accessories = dict["accessories"];
            
            HeadCosmetics = dict["headCosmetics"];
            TorsoCosmetics = dict["torsoCosmetics"];
            LegsCosmetics = dict["legsCosmetics"];
            ShoesCosmetics = dict["shoesCosmetics"];
            AccessoriesCosmetics = dict["accessoriesCosmetics"];
        }
    }
    
    
}
