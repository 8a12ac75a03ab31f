/*
 * Describes one wall skin asset: id and order, a localized name and description, a thumbnail, an
 * item material tag id and optional audio config ids for placement and painting. It also holds the
 * item cost of building and separate material sets for left- and right-facing walls.
 * GetMaterialForPattern picks the set by facing, and that set picks a top, middle or bottom
 * material from the WallPattern. Only the id and build cost are marked for Json.
 */
using System.Collections.Generic;
using MFAttributes;
using CALVAREN.Items;
using CALVAREN.Items.Data;
using CALVAREN.WorldMap;
using Moonfrost.Audio.Data;
using Moonfrost.Data;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;

namespace Moonfrost.WorldMap.Data
{
    [CreateAssetMenu(fileName = "WallSkin", menuName = "Moonfrost/WorldMap/WallSkin")]
    [StaticDataGroup("WallSkin")]
    [JsonObject(MemberSerialization.OptIn)]
    public class WallSkin : ScriptableObject, IIdentifiable<string>, IOrderable, ICopyable<WallSkin>, IPresentationDataSource
    {
        [SerializeField]
        [JsonProperty]
        private string _skinId;
        public string Id => _skinId;

        [SerializeField]
        private int _skinOrderIndex;
        public int OrderIndex => _skinOrderIndex;

        [SerializeField]
        private LocalizedString _name;
        public LocalizedString Name => _name;

        [SerializeField]
        private LocalizedString _description;
        public LocalizedString Description => _description;

        [SerializeField]
        private Sprite _thumbnail;
        public Sprite Thumbnail => _thumbnail;

        /// <summary>
        /// Id from the ItemMaterialTag static data group, selected in the editor via StaticDataId.
        /// </summary>
        [SerializeField, StaticDataId("Moonfrost.Tags.ItemMaterialTag")]
        private string _itemMaterialTag;
        public string ItemMaterialTag => _itemMaterialTag;
        
        [SerializeField]
        [Tooltip("If this is set it will override the default audio config based on material for placement")]
        [StaticDataId(typeof(AudioSFXConfigBase))]
        [FormerlySerializedAs("_audioSfxConfigOverride")]
        private string _audioSfxPlacementOverride;
        public string AudioSfxPlacementConfigOverride => _audioSfxPlacementOverride;

        [SerializeField]
        [Tooltip("If this is set it will override the default audio config based on material for painting")]
        [StaticDataId(typeof(AudioSFXConfigBase))]
        private string _audioSfxPaintingOverride;
        public string AudioSfxPaintingConfigOverride => _audioSfxPaintingOverride;
        
        /// <summary>
        /// Left and right are kept apart so each facing has its own top, middle and bottom
        /// materials.
        /// </summary>
        [SerializeField]
        private WallSkinMaterials _materialsLeft;

        [SerializeField]
        private WallSkinMaterials _materialsRight;

        /// <summary>
        /// Marked for Json, together with the skin id.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        private List<ItemCostEntry> _buildCost;
        public List<ItemCostEntry> BuildCost => _buildCost;

        /// <summary>
        /// Any facing other than Left or Right returns null, so callers must cope with no material.
        /// For example, Right with a pattern lacking bottom adjacency gives the right set's bottom
        /// material.
        /// </summary>
        public Material GetMaterialForPattern(WallFacing facing, WallPattern wallPattern)
        {
            if (facing == WallFacing.Left)
            {
                return _materialsLeft.GetMaterialForPattern(wallPattern);
            }
            else if (facing == WallFacing.Right)
            {
                return _materialsRight.GetMaterialForPattern(wallPattern);
            }
            else
            {
                return null;
            }
        }

        public void CopyFrom(WallSkin skin)
        {
        }
    }
}
