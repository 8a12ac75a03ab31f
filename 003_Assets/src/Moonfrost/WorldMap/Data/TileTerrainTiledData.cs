/*
 * Extends the shared status data for the tilled state with one extra value, a terrain type id kept
 * as a string.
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
    public class TileTerrainTiledData : TileTerrainStatusData
    {
        [SerializeField]
        private string _tilledTerrainType;
        public string TilledTerrainType => _tilledTerrainType;
    }
}
