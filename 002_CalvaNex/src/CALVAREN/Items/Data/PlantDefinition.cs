/*
 * Item property for a plant growth stage: what harvesting yields, whether watering is needed, the
 * next and regrowth stage ids, and a harvest limit. Its string definition is this object's
 * Json.NET JSON, encoded as UTF-8 Base64. Configuring decodes and deserializes that text, then
 * copies every field onto this instance. Apply copies the same fields from another instance. Both
 * paths go through virtual methods, so a subclass can change what is deserialized and copied.
 */
using System;
using CALVAREN.Items.LootItems;
using MFAttributes;
using Newtonsoft.Json;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class PlantDefinition : ICustomItemProperty
    {
        [Tooltip("What does interacting with the plant at this stage yield, if anything?")]
        public ItemDropTableData Yields;
        [Tooltip("Does it have to be watered in order to advance to the next stage?")]
        public bool RequiresWatering = true;
        [Tooltip("When the timer expires, which stage does the plant go to? If not set, nothing will happen")]
        [ItemDefinitionID]
        public string NextGrowthStageItemId;
        [Tooltip("When harvested while at this stage, which other stage does the plant go to?")]
        [ItemDefinitionID]
        public string RegrowthStageItemId;
        public int MaxHarvests;
        
        public void Apply(ICustomItemProperty variation)
        {
            PlantDefinition plantDefinition = variation as PlantDefinition;
            ApplyPlantDefinition(plantDefinition);
        }

        public string GetStringDefinition()
        {
            // The Base64 text cannot contain AdditionalData's ';' or '&' separators.
            var json = JsonConvert.SerializeObject(this);
            return EncodeTo64(json);
        }

        public void ConfigureFromStringDefinition(string definition)
        {
            // The input must be valid Base64, because Convert.FromBase64String throws on anything
            // else.
            string json = DecodeFrom64(definition);
            PlantDefinition plantDefinition = DeserialiseFromJSON(json);
            ApplyPlantDefinition(plantDefinition);
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(PlantDefinition));
        }

        /// <summary>
        /// Copies all five public fields. A field added to the class must also be added here, or
        /// configure and Apply will drop it.
        /// </summary>
        protected virtual void ApplyPlantDefinition(PlantDefinition plantDefinition)
        {
            Yields = plantDefinition.Yields;
            RequiresWatering = plantDefinition.RequiresWatering;
            NextGrowthStageItemId = plantDefinition.NextGrowthStageItemId;
            RegrowthStageItemId = plantDefinition.RegrowthStageItemId;
            MaxHarvests = plantDefinition.MaxHarvests;
        }

        /// <summary>
        /// Deserializes to PlantDefinition. An override can return a subclass instance instead.
        /// </summary>
        protected virtual PlantDefinition DeserialiseFromJSON(string json)
        {
            return JsonConvert.DeserializeObject<PlantDefinition>(json);
        }

        private string EncodeTo64(string toEncode)
        {
            byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(toEncode);
            string returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
            return returnValue;
        }

        private string DecodeFrom64(string encoded)
        {
            byte[] encodedDataAsBytes = System.Convert.FromBase64String(encoded);
            string decodedData = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
            return decodedData;
        }
    }
}
