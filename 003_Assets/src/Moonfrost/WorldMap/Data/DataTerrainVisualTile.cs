/*
 * Serializable visual terrain tile holding per-corner terrain ids and per-corner elevations at one
 * visual grid position. The constructor stores the given arrays themselves, so later changes to
 * those arrays show through.
 */
using System;
using CALVAREN;
using CALVAREN.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataTerrainVisualTile
    {
        public string[] allTerrainCorners;
        public EnumTileElevationType[] allElevationCorners;
        
        public GridTerrainVisualCoordinate posOnGrid;

        public DataTerrainVisualTile(string[] allTerrainCorners, EnumTileElevationType[] allElevationCorners,
            GridTerrainVisualCoordinate posOnGrid_)
        {
            this.allTerrainCorners = allTerrainCorners;
            this.allElevationCorners = allElevationCorners;
            this.posOnGrid = posOnGrid_;
        }
    }
}
