/*
 * Describes one floor skin asset: its string id and editor-set order, the floor material with its
 * material tag and item material tag, a thumbnail, and a localized name and description. It also
 * carries optional audio config ids that replace the material-based sounds for placing and for
 * painting, and the item cost of building it. Json serialization is opt-in, so Newtonsoft writes
 * only the skin id and the build cost. Every other field is stored only by Unity's own
 * serialization.
 */
using System.Collections.Generic;
using MFAttributes;
using CALVAREN.Items;
using CALVAREN.Items.Data;
using Moonfrost.Audio.Data;
using Moonfrost.Data;
using Moonfrost.Tags;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;

namespace Moonfrost.WorldMap.Data
{
    [CreateAssetMenu(fileName = "FloorSkin", menuName = "Moonfrost/WorldMap/FloorSkin")]
    [StaticDataGroup("FloorSkin")]
    [JsonObject(MemberSerialization.OptIn)]
    public class FloorSkin : ScriptableObject, IIdentifiable<string>, IOrderable, ICopyable<FloorSkin>, IPresentationDataSource
    {
        /// <summary>
        /// One of the two Json-marked fields, so it travels with the build cost whenever a skin is
        /// serialized to Json.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        private string _skinId;
        public string Id => _skinId;
        
        [SerializeField]
        private int _orderIndex;
        public int OrderIndex => _orderIndex;

        /// <summary>
        /// Tag edited beside the material and returned through MaterialTag. It is separate from the
        /// string item material tag below.
        /// </summary>
        [SerializeField]
        [Tooltip("Floor Material")]
        private MaterialTag _materialTag;

        public string ItemMaterialTag => _itemMaterialTag;

        /// <summary>
        /// Stores an id from the ItemMaterialTag static data group, selected in the editor through
        /// the StaticDataId attribute.
        /// </summary>
        [SerializeField, StaticDataId("Moonfrost.Tags.ItemMaterialTag")]
        private string _itemMaterialTag;

        public Material Material => _material;
        public MaterialTag MaterialTag => _materialTag;

        [SerializeField]
        private Sprite _thumbnail;
        public Sprite Thumbnail => _thumbnail;

        [SerializeField]
        private LocalizedString _name;
        public LocalizedString Name => _name;

        [SerializeField]
        private LocalizedString _description;
        public LocalizedString Description => _description;

        /// <summary>
        /// Restricted to AudioSFXConfigBase ids. When left unset, callers fall back to the config
        /// chosen from the material.
        /// </summary>
        [SerializeField]
        [Tooltip("If this is set it will override the default audio config based on material for placement")]
        [StaticDataId(typeof(AudioSFXConfigBase))]
        [FormerlySerializedAs("_audioSfxConfigOverride")]
        private string _audioSfxPlacementOverride;
        public string AudioSfxPlacementOverride => _audioSfxPlacementOverride;
        
        [SerializeField]
        [Tooltip("If this is set it will override the default audio config based on material for painting")]
        [StaticDataId(typeof(AudioSFXConfigBase))]
        private string _audioSfxPaintingOverride;
        public string AudioSfxPaintingOverride => _audioSfxPaintingOverride;

        [SerializeField]
        [JsonProperty]
        private List<ItemCostEntry> _buildCost;
        public List<ItemCostEntry> BuildCost => _buildCost;

        /// <summary>
        /// Backing field for the Material getter declared higher up. Unity serializes it no matter
        /// where it sits in the class.
        /// </summary>
        [SerializeField]
        private Material _material;

        public void CopyFrom(FloorSkin skin)
        {
            
        }
    }
}
