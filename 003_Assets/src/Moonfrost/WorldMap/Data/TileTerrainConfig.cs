/*
 * Groups tile terrain settings in one asset: the ActionIcon prefab, the data for the watered and
 * tilled terrain statuses, and a combo overlay prefab.
 */
using MFAttributes;
using Timer = Moonfrost.Timer;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.WorldMap.Data
{
    [CreateAssetMenu(fileName = "TileTerrainConfig", menuName = "Moonfrost/Config/TileTerrainConfig", order = 1)]
    public class TileTerrainConfig : ScriptableObject
    {
        [SerializeField]
        private ActionIcon _actionIconPrefab;
        public ActionIcon ActionIconPrefab => _actionIconPrefab;
        
        // Terrain status:
        [Header("Status")]
        [SerializeField]
        private TileTerrainWateredData _wateredStatusData;
        public TileTerrainWateredData WateredStatusData => _wateredStatusData;

        [SerializeField]
        private TileTerrainTiledData _tilledStatusData;
        public TileTerrainTiledData TilledStatusData => _tilledStatusData;

        /// <summary>
        /// The field: target puts SerializeField on the property's backing field. Unity can then
        /// store the prefab, while other code can only read it through the private setter.
        /// </summary>
        [field: SerializeField]
        public GameObject ComboOverlayPrefab { get; private set; }
        

    }
}
