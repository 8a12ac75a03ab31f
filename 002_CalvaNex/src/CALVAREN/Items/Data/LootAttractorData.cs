/*
 * Item property with no data. Its definition is empty and configuring from one changes nothing.
 */
using System;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [System.Serializable]
    public class LootAttractorData : ICustomItemProperty
    {
        public void ConfigureFromStringDefinition(string definition)
        {
        }

        public string GetStringDefinition()
        {
            return string.Empty;
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(LootAttractorData));
        }
    }
}
