using System;
using System.Collections.Generic;
using System.Linq;
using Moonfrost.Data;
using Moonfrost.Tags;
using MFAttributes;
using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost
{
    /// <summary>
    /// Shared, exposed definition that describes a terrain. This can be referenced by other scripts.
    /// Should be renamed to BaseTerrain
    /// </summary>
    /// <remarks>
    /// Should be serializable, to p4 and automaingesting or build pipeline. Reference don't work on serializable classes.
    /// Probably need to be a asset.
    /// However it seems this works perfectly
    /// <Remarks/>
    [CreateAssetMenu(fileName = "InfoTerrain", menuName = "Moonfrost/Data/InfoTerrain", order = 6)]
    [StaticDataGroup("MapTerrain")]
    public class InfoTerrain : ScriptableObject, IIdentifiable<string>, IOrderable, IMaterialProperty, ITagProvider<ObjectTypeTag>
    {
        public const string kEmptyTerrain = "None";
        
        [Tooltip("Status of this info element, only used for production report and to remember when things are broken / wip / etc.")]
        [TooltipIcon]
        public EnumElemStatus Status;
        
        /// <summary>
        /// Assets saved while this field was named "Type" still load into _orderIndex.
        /// </summary>
        [SerializeField, Tooltip("Index for ordering definitions."), TooltipIcon, FormerlySerializedAs("Type")]
        private int _orderIndex;
        
        [Tooltip("Unique identifier for this terrain.")]
        [TooltipIcon]
        public string Name;
        
        [SerializeField, Tooltip("Material property tags that characterise this terrain type")]
        protected MaterialTag _materialProperties;

        [field: Tooltip("When resolving tile patterns, should this terrain be treated as another terrain? Allows a " +
                 "visual override while keeping the rest of the data from the original terrain type.")]
        [field:SerializeField]
        public string VisualSubstitute { get; private set; }

        [field:SerializeField]
        public ObjectTypeTag ObjectType { get; private set; }
        
        [Header("Doodads")]

        public List<DoodadConfig> allDoodads;

        /// <summary>
        /// Explicit implementation, so Tag is only reachable through
        /// ITagProvider&lt;ObjectTypeTag&gt;.
        /// </summary>
        ObjectTypeTag ITagProvider<ObjectTypeTag>.Tag => ObjectType;
        
        [Header("Debug")]
        // for debugging we can use this color to know which terrain belongs which color
        public Color colDebug;

        // more useful here, not datahelper
        public bool HasDoodad => allDoodads.Count > 0;

        /// <summary>
        /// Null when no material tag is assigned, unlike the properties below, which dereference it
        /// directly.
        /// </summary>
        public InfoFootsteps Footsteps => _materialProperties?.Footsteps;

        public Dictionary<EnumDoodadLayerTypes, List<DoodadConfig>> AllConfigsPerDoodadLayer
        {
            get
            {
                // Built on first access and cached; later changes to allDoodads are not reflected
                // here.
                if(_allConfigsPerDoodadLayer == null)
                {
                    InitDoodadDictionary();
                }
                
                return _allConfigsPerDoodadLayer;
            }
        }
        
        private Dictionary<EnumDoodadLayerTypes, List<DoodadConfig>> _allConfigsPerDoodadLayer;
        
        // ^ DataHelper integration...
        
        //-----------------------------
        // public Methods
        //-----------------------------
        public string Id => Name;
        
        public int OrderIndex => _orderIndex;

        /// <summary>
        /// A material tag must be assigned, or these throw.
        /// </summary>
        public bool CanBeTilled => _materialProperties.CanBeTilled;

        public bool CanBeWatered => _materialProperties.CanBeWatered;

        public bool Flammable => _materialProperties.Flammable;

        //-----------------------------
        // private Methods
        //-----------------------------
        private void InitDoodadDictionary()
        {
            _allConfigsPerDoodadLayer = new Dictionary<EnumDoodadLayerTypes, List<DoodadConfig>>();
            // Groups configs by layer, keeping list order: Rock A, Grass B, Rock C gives Rock [A,
            // C] and Grass [B]. Layers with no config get no key, so the indexer throws for them.
            foreach(DoodadConfig configCur in allDoodads)
            {
                if( !_allConfigsPerDoodadLayer.ContainsKey(configCur.TypeDoodad))
                {
                    _allConfigsPerDoodadLayer.Add(configCur.TypeDoodad, new List<DoodadConfig>()); 
                }
                _allConfigsPerDoodadLayer[configCur.TypeDoodad].Add(configCur);
            }
        }

        public IEnumerable<Tag> GetAllTags()
        {
            // Yields only the material tag; ObjectType is exposed through Tag instead.
            yield return _materialProperties;
        }
    }
}
