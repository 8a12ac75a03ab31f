/*
 * Serializable pair of per-corner arrays for one tile: a terrain id string and an elevation type
 * for each corner.
 */
using System;
using CALVAREN;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class InfoTileTerrainPattern
    {
        public string[] TerrainPerDir => _terrainPerDir;
        public EnumTileElevationType[] ElevationPerDir => _elevationPerDir;

        [SerializeField]
        private string[] _terrainPerDir = new string[InfoRotation.kNumberOfCorners];

        [SerializeField]
        private EnumTileElevationType[] _elevationPerDir = new EnumTileElevationType[InfoRotation.kNumberOfCorners];
        
        /// <summary>
        /// Keeps the given array references as they are, replacing the defaults sized
        /// InfoRotation.kNumberOfCorners. Their lengths are not checked.
        /// </summary>
        public InfoTileTerrainPattern(string[] terrainPerDir, EnumTileElevationType[] elevationPerDir)
        {
            _terrainPerDir = terrainPerDir;
            _elevationPerDir = elevationPerDir;
        }
    }
}
