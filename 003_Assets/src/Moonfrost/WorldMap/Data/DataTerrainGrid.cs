/*
 * Serializable terrain of a map, held as a list of per-tile terrain records and a separate list of
 * visual terrain tiles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataTerrainGrid
    {
        public List<DataTerrainTile> TileTerrainData;
        public List<DataTerrainVisualTile> TileTerrainVisualData;
    }
}
