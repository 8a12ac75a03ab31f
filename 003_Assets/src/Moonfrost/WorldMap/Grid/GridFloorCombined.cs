/*
 * Presents several GridFloor layers as one read-only floor: GetAll concatenates their tiles in
 * array order, and TryGetFloorTile returns the match from the first layer that has the position,
 * so earlier layers win where positions overlap.
 */
using System.Collections.Generic;
using Moonfrost.Items;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap.Data;
using Moonfrost.SaveSystem.Serializables;
using UnityEngine;

namespace Moonfrost.WorldMap.Grid
{
    public class GridFloorCombined : IGridFloorRead
    {
        private GridFloor[] _gridFloors;

        public GridFloorCombined(params GridFloor[] gridFloors)
        {
            this._gridFloors = gridFloors;
        }
        
        public IEnumerable<DataFloorTile> GetAll()
        {
            // A new list is built on every call, holding all layers' tiles.
            List<DataFloorTile> floorTiles = new List<DataFloorTile>();
            foreach (var gridFloor in _gridFloors)
            {
                floorTiles.AddRange(gridFloor.GetAll());
            }

            return floorTiles;
        }

        public bool TryGetFloorTile(GridFloorCoordinate floorPosition, out DataFloorTile dataFloorTile)
        {
            foreach (var gridFloor in _gridFloors)
            {
                if (gridFloor.TryGetFloorTile(floorPosition, out dataFloorTile))
                {
                    return true;
                }
            }

            // No layer had the position.
            dataFloorTile = default;
            return false;
        }
    }
}
