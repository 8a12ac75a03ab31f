/*
 * Base data shared by terrain statuses on a tile: the id of the linked item, an addressable
 * GameObject asset and a default Timer. TileTerrainWateredData and TileTerrainTiledData both
 * extend it, so every status exposes these three values.
 */
using System;
using UnityEngine;
using CALVAREN.WorldMap;
using UnityEngine.AddressableAssets;
using Moonfrost.Audio.Data;
using Moonfrost.WorldMap.Data;
using Moonfrost.VFX;
using MFAttributes;
using Timer = Moonfrost.Timer;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class TileTerrainStatusData
    {
        [SerializeField] 
        [ItemDefinitionID] private string _statusItemId;
        public string StatusItemId => _statusItemId;

        [SerializeField]
        private AssetReferenceT<GameObject> _statusAsset;
        public AssetReferenceT<GameObject> StatusAsset => _statusAsset;

        [SerializeField]
        [Tooltip("Global settings for how long tiles retain the Tilled state")]
        private Timer _statusTimerDefault;
        public Timer StatusTimerDefault => _statusTimerDefault;
    }
}
