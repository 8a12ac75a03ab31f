/*
 * Item property holding an array of SurfaceGrid values, serialized to JSON with Json.NET. Because
 * of the DataContract attributes, only the array is written, under the name SurfaceGrids.
 * Configuring parses that JSON and, like Apply, takes the other instance's array reference.
 */
using CALVAREN.Items.Database;
using CALVAREN.Items.Loading;
using CALVAREN.WorldMap;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    [DataContract]
    public class SurfaceEntityDefinition : ICustomItemProperty
    {
        [SerializeField,DataMember(Name ="SurfaceGrids")] private WorldMap.SurfaceGrid[] _surfaceGrids;

        public SurfaceGrid[] SurfaceGrids => _surfaceGrids;
        public void Apply(ICustomItemProperty variation)
        {
            // Must be given a SurfaceEntityDefinition, because the as cast yields null for other
            // types.
            SurfaceEntityDefinition surfaceEntity = variation as SurfaceEntityDefinition;
            ApplySurfaceEntityDefinition(surfaceEntity);
        }

        public string GetStringDefinition()
        {
            return JsonConvert.SerializeObject(this);
        }

        public void ConfigureFromStringDefinition(string json)
        {
            SurfaceEntityDefinition surfEntity = JsonConvert.DeserializeObject<SurfaceEntityDefinition>(json);
            ApplySurfaceEntityDefinition(surfEntity);
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(SurfaceEntityDefinition));
        }

        private void ApplySurfaceEntityDefinition(SurfaceEntityDefinition surfaceEntity)
        {
            // The array itself is shared with the other instance, not copied.
            _surfaceGrids = surfaceEntity._surfaceGrids;
        }
    }

}
