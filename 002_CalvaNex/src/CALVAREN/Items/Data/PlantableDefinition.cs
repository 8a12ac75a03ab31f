/*
 * Item property naming the plant an item grows into. The string definition is PlantId itself.
 * Configuring builds a temporary instance holding the text and copies it back, so the round trip
 * returns the same text.
 */
using MFAttributes;
using System;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [System.Serializable]
    public class PlantableDefinition : ICustomItemProperty
    {
        [ItemDefinitionID]
        public string PlantId;

        public void Apply(ICustomItemProperty variation)
        {
            PlantableDefinition plantableDefinition = variation as PlantableDefinition;
            ApplyPlantDefinition(plantableDefinition);
        }

        public string GetStringDefinition()
        {
            return PlantId;
        }

        public void ConfigureFromStringDefinition(string definition)
        {
            // The definition is stored unchanged, whether it is null, empty or anything else.
            PlantableDefinition plantableDefinition = new PlantableDefinition();
            plantableDefinition.PlantId = definition;
            ApplyPlantDefinition(plantableDefinition);
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(PlantableDefinition));
        }

        private void ApplyPlantDefinition(PlantableDefinition plantableDefinition)
        {
            PlantId = plantableDefinition.PlantId;
        }
    }
}
