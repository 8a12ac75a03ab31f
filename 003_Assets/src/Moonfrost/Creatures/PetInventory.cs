/*
 * Holds an active pet and a list of owned pets and converts them to and from PetInventoryModel, a
 * plain snapshot built from each PetData's own model. SerializeJSON and GetSerializableModel both
 * build that snapshot, and DeserializeFromModel builds new PetData objects from one.
 */
using CALVAREN.Serialisation;
using System;
using System.Collections.Generic;
using UnityEngine;
using AYellowpaper.SerializedCollections;

namespace Moonfrost.Creatures
{
    [Serializable]
    public class PetInventory : ISerializable, IModelSerializable<PetInventory.PetInventoryModel>
    {
        [field: SerializeField] public PetData ActivePet { get; set; }
        [field: SerializeField] public List<PetData> OwnedPets { get; set; } = new List<PetData>();

        [Serializable]
        public class PetInventoryModel
        {
            public PetData.PetDataModel ActivePet;
            public PetData.PetDataModel[] OwnedPets = new PetData.PetDataModel[0];

            public PetInventoryModel(PetInventory inventory)
            {
                // A missing active pet becomes a null model; owned pets are copied in list order.
                ActivePet = inventory.ActivePet?.GetSerializableModel();
                OwnedPets = new PetData.PetDataModel[inventory.OwnedPets.Count];

                for (int i = 0; i < inventory.OwnedPets.Count; i++)
                {
                    OwnedPets[i] = inventory.OwnedPets[i].GetSerializableModel();
                }
            }
        }

        public string SerializeJSON()
        {
            return JsonUtility.ToJson(new PetInventoryModel(this));
        }

        public PetInventoryModel GetSerializableModel()
        {
            return new PetInventoryModel(this);
        }

        public void DeserializeFromModel(PetInventoryModel model)
        {
            // ActivePet is set to a new PetData before the model is read, even when
            // model.ActivePet is null.
            ActivePet = new PetData();
            ActivePet.DeserializeFromModel(model.ActivePet);
            // read the rest of the data

            OwnedPets = new List<PetData>();
            // The owned list is rebuilt from scratch, so pets held before the call are discarded.
            foreach (var item in model.OwnedPets)
            {
                PetData itemData = new PetData();
                itemData.DeserializeFromModel(item);
                OwnedPets.Add(itemData);
            }
        }
    }
}
