/*
 * Serializable aggregate of one map's saved state. It holds the grid bounds in MinGrid and
 * MaxGrid, plus separate sections for terrain, entities, walls, floor, doodads and rooms.
 */
using System;
using Moonfrost.Items;
using Moonfrost.WorldMap.Data.Rooms;
using Moonfrost.WorldMap.Data.Zone;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataMap
    {
        public GridCoordinate MinGrid;
        public GridCoordinate MaxGrid;
        public DataTerrainGrid TerrainGrid;
        public DataMapEntities EntityGrid;
        public DataGridWall WallGrid;
        public DataGridFloor FloorGrid;
        public DataDoodadMap Doodads;
        public DataMapRooms Rooms;
    }
}
