/*
 * Converts the player profile between a runtime form and a flat model used for serialization.
 * DeserializeFromModel fills this object from a PlayerProfileModel, GetSerializableModel builds a
 * model back, and SerializeJSON writes that model with Unity's JsonUtility. Only the equipment
 * goes through its own conversion; every other field is assigned across as is.
 */
using CALVAREN.PlayerData;
using CALVAREN.PlayerData.Data;
using CALVAREN.Serialisation;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Moonfrost.PlayerData.Data
{
    #region Serialisable Data
    [Serializable]
    public class PlayerProfileData : IModelSerializable<PlayerProfileModel>
    {
        public int ActiveHotbarIndex;
        public EquipmentData Equipment;
        public InventoryData ToolInventory;
        public InventoryData BuildInventory;
        public Creatures.PetInventory.PetInventoryModel Pets;

        public string Avatar;

        public string GoalProgression;

        public UnlockingData Unlocks;

        public string DialogueTimestamps;

        public string CraftingProgress;
        public void DeserializeFromModel(PlayerProfileModel model)
        {
            // Creates the equipment on first load so its own DeserializeFromModel has a target;
            // later loads reuse the existing object.
            if (Equipment == null)
            {
                Equipment = new EquipmentData();
            }
            Equipment.DeserializeFromModel(model.Equipment);
            // The model names this field HotbarActiveIndex; the two names are mapped to each other
            // here and in GetSerializableModel.
            this.ActiveHotbarIndex = model.HotbarActiveIndex;
            this.ToolInventory = model.ToolInventory;
            this.BuildInventory = model.BuildInventory;
            this.Pets = model.Pets;
            this.Avatar = model.Avatar;
            this.GoalProgression = model.GoalProgression;
            this.Unlocks = model.Unlocks;
            this.DialogueTimestamps = model.DialogueTimestamps;
            this.CraftingProgress = model.CraftingProgress;
        }
        /// <summary>
        /// Equipment must be non-null here, either from an earlier DeserializeFromModel or set
        /// directly, because its model is built by calling into it.
        /// </summary>
        public PlayerProfileModel GetSerializableModel()
        {
            PlayerProfileModel model = new PlayerProfileModel
            {
                Equipment = Equipment.GetSerializableModel(),
                ToolInventory = ToolInventory,
                BuildInventory = BuildInventory,
                HotbarActiveIndex = ActiveHotbarIndex,
                Pets = Pets,
                Avatar = Avatar,
                GoalProgression = GoalProgression,
                Unlocks = Unlocks,
                DialogueTimestamps = DialogueTimestamps,
                CraftingProgress = CraftingProgress
            };
            return model;
        }

        public string SerializeJSON()
        {
            // Writes compact JSON of the model, not of this object, so the field names are those
            // of PlayerProfileModel.
            return JsonUtility.ToJson(GetSerializableModel(), false);
        }
    }

    [System.Serializable]
    public class PlayerProfileModel
    {
        public EquipmentModel Equipment;
        public CALVAREN.PlayerData.InventoryData ToolInventory;
        public CALVAREN.PlayerData.InventoryData BuildInventory;
        public int HotbarActiveIndex;
        public Creatures.PetInventory.PetInventoryModel Pets;
        public string Avatar;

        public string GoalProgression;

        public UnlockingData Unlocks;

        public string DialogueTimestamps;

        public string CraftingProgress;
    }

    #endregion
}
