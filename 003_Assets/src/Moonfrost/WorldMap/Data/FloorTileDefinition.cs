/*
 * Defines a floor tile type as an asset. Its internal name serves as the string Id, and it holds
 * an editor-set order index, an AreaShape value and an addressable reference to a
 * FloorTileComponent asset.
 */
using MFAttributes;
using CALVAREN.WorldMap;
using Moonfrost.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;

namespace Moonfrost.WorldMap.Data
{
    [StaticDataGroup("FloorTile")]
    [CreateAssetMenu(fileName = "FloorTile", menuName = "Moonfrost/WorldMap/FloorTile")]
    public class FloorTileDefinition : ScriptableObject, IIdentifiable<string>, IOrderable
    {
        [SerializeField]
        private string _internalName;
        public string Id => _internalName;

        [SerializeField]
        private int _orderIndex;
        public int OrderIndex => _orderIndex;

        [SerializeField]
        private AreaShape _areaShape;
        public AreaShape AreaShape => _areaShape;
        
        /// <summary>
        /// Because the reference is typed, the editor only accepts assets that carry a
        /// FloorTileComponent.
        /// </summary>
        [SerializeField]
        private FloorTileAssetReference _floorTileAsset;
        public FloorTileAssetReference FloorTileAsset => _floorTileAsset;
    }
}
