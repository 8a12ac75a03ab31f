/*
 * Item property holding an array of ItemCostEntry values. Its string definition is its Json.NET
 * JSON. Both ConfigureFromStringDefinition and Apply copy the cost array from another instance,
 * one parsed from JSON and one passed in.
 */
using System;
using System.Runtime.Serialization;
using CALVAREN.Items.Database;
using CALVAREN.Items.Loading;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CALVAREN.Items.Data
{
    [Serializable]
    [DataContract]
    public class BuildModeCostsDefinition : ICustomItemProperty
    {
        [SerializeField, DataMember] private ItemCostEntry[] _costs;

        public ItemCostEntry[] Costs => _costs;
        /// <summary>
        /// Properties of any other type are ignored silently.
        /// </summary>
        public void Apply(ICustomItemProperty property)
        {
            if (property is BuildModeCostsDefinition definition)
                ApplyBuildModeCostsDefinition(definition);
        }

        public virtual string GetStringDefinition()
        {
            return JsonConvert.SerializeObject(this);
        }

        public virtual void ConfigureFromStringDefinition(string json)
        {
            BuildModeCostsDefinition buildCostsDefinition = JsonConvert.DeserializeObject<BuildModeCostsDefinition>(json);
            ApplyBuildModeCostsDefinition(buildCostsDefinition);
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(BuildModeCostsDefinition));
        }
        
        /// <summary>
        /// Copies the array reference, so both instances share the same entries.
        /// </summary>
        private void ApplyBuildModeCostsDefinition(BuildModeCostsDefinition def)
        {
            _costs = def._costs;
        }
    }
    
}
