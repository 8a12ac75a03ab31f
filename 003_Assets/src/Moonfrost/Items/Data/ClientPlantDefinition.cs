/*
 * Adds a growth time and the world prefab to the shared plant definition. JSON loads go through
 * the constructor. The overrides make the base class deserialize and apply the client subclass, so
 * these two values are carried over.
 */
using MFAttributes;
using CALVAREN.Items.Data;
using Moonfrost.Serialization;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Moonfrost.Items.Data
{
    [Serializable]
    public class ClientPlantDefinition : PlantDefinition
    {
        [field: SerializeField]
        [field: JsonProperty]
        [field: Tooltip("How long does this stage last in normal conditions (seconds)?")]
        public int GrowthTime { get; private set; }

        [field: SerializeField]
        [field: JsonProperty]
        [JsonConverter(typeof(PlantAssetReferenceConverter))]
        public PlantAssetReference WorldPrefab { get; private set; }

        public ClientPlantDefinition() { }

        /// <summary>
        /// Parameter names match the property names so Json.NET can bind them; RequiresWatering is
        /// set on the base.
        /// </summary>
        [JsonConstructor]
        public ClientPlantDefinition(PlantAssetReference WorldPrefab, bool RequiresWatering, int GrowthTime)
        {
            this.WorldPrefab = WorldPrefab;
            this.RequiresWatering = RequiresWatering;
            this.GrowthTime = GrowthTime;
        }

        protected override PlantDefinition DeserialiseFromJSON(string json)
        {
            return JsonConvert.DeserializeObject<ClientPlantDefinition>(json);
        }

        protected override void ApplyPlantDefinition(PlantDefinition plantDefinition)
        {
            base.ApplyPlantDefinition(plantDefinition);
            // A plain PlantDefinition only updates the base values; WorldPrefab and GrowthTime
            // keep their current values.
            if (plantDefinition is ClientPlantDefinition plant)
            {
                WorldPrefab = plant.WorldPrefab;
                GrowthTime = plant.GrowthTime;
            }
        }
    }
}
