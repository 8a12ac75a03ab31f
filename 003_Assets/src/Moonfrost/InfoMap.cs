/*
 * ScriptableObject asset holding the static settings of one map level. These cover its scene,
 * climate and weather overrides, camera view bounds and zoom limits, flower and grass noise
 * parameters, and default map data. It is identified by _name through Id and ordered by
 * _orderIndex, which lets generic data code find and sort map definitions. GetShortInfo combines
 * both for display. Values are authored in the inspector and read by other systems.
 */
using System;
using System.Collections.Generic;
using Moonfrost.CameraService;
using Moonfrost.Climates;
using Moonfrost.Data;
using Moonfrost.WorldMap.Data;
using MFAttributes;
using Moonfrost.Tags;
using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost
{
    /// <summary>
    /// Shared, exposed definition that describes a map level. This can be referenced by other scripts.
    /// </summary>
    /// <remarks>
    /// Obsolete< Should be serializable, to p4 and automaingesting or build pipeline. Reference don't work on
    /// serializable classes. Probably need to be a asset.
    /// However it seems this works perfectly
    /// <Remarks/>
    [CreateAssetMenu(fileName = "InfoMap", menuName = "Moonfrost/Data/InfoMap", order = 3)]
    [StaticDataGroup("Map")]
    public class InfoMap : ScriptableObject, IIdentifiable<string> , IOrderable
    {
        [Tooltip("Status of this info element, only used for production report and to remember when things are broken / wip / etc.")]
        [TooltipIcon]
        public EnumElemStatus Status;
        
        /// <summary>
        /// FormerlySerializedAs makes values saved under the old field name Type load into this
        /// index.
        /// </summary>
        [SerializeField, Tooltip("Index for ordering definitions"), TooltipIcon, FormerlySerializedAs("Type")]
        private int _orderIndex;
        
        [SerializeField, Tooltip("All tags applied to this definition"), TooltipIcon]
        protected List<Tag> _allTags;
        
        [SerializeField, Tooltip("Name of this element, for auto renaming"), TooltipIcon]
        private string _name;
        
        [Tooltip("Every map is created / loaded from one .scene. This scene must be setup in the DBScenes")]
        [TooltipIcon]
        public InfoScene InfoScene;
        
        [field: Header("Weather")]
        [field:SerializeField, Tooltip("Overrides the climate in WeatherMachine for this map only")]
        public Climate Climate { get; private set; }
        
        /// <summary>
        /// With the default of -1 the map leaves the weather spawn cap unchanged; any other value
        /// replaces it for this map.
        /// </summary>
        [field:SerializeField, Tooltip("Overrides the maximum number of weather spawns this map supports, -1 for no override")]
        public int WeatherSpawnCap { get; private set; } = -1;
        
        [Header("Zoom & Camera")]
        [Tooltip("Left top point, and right bottom point will form an Camera View Rectangle")]
        public WorldRect TotalViewSize;
        
        /// <summary>
        /// Both heights convert implicitly from plain ints, giving defaults of 180 and 720 that
        /// overrides can replace.
        /// </summary>
        [Tooltip("Minimum Pixel Height for this map = max zoom level")]
        public BaseValueWithOverrides<int> minCamHeight = 180;
        
        [Tooltip("Maximum Pixel Height for this map = min zoom level")]
        public BaseValueWithOverrides<int> maxCamHeight = 720;
        
        [Tooltip("Margin to add to min/max iso to prevent camera from hitting the borders")]
        public OptionalValue<float> marginIsoOffMap;
        
        [Header("Flower Settings")]
        public float flowerFreq = 0.9f;
        public float flowerMinNoise1x = 0.5f;
        public Vector2 flowerNoiseOffset;
        
        [Header("Grass Settings")]
        public float grassFreq = 0.2f;
        public float grassMinToSpawn = 0.25f;
        public float grassMinToSpawn2 = 0.8f;
        public Vector2 grassNoiseOffset;
        
        [Header("Default Map Data")]
        public DataMapSORef DefaultMapData;

        /// <summary>
        /// Id returns the serialized _name, so editing that field changes the map's identity.
        /// </summary>
        public string Id => _name;

        public int OrderIndex => _orderIndex;
        
        // ^ DataHelper integration

        public string GetShortInfo()
        {
            // For example, order index 3 and name Forest give "#3 Forest".
            return "#" + _orderIndex + " " + _name;
        }
        
        public override string ToString()
        {
            // Appends the scene reference to the default object string.
            return base.ToString() + $" Scene: {InfoScene}";
        }
    }
}
