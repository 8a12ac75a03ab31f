/*
 * Holds every floor tile of a map as runtime DataFloorTile values and converts the whole list, in
 * order, to a DataGridFloorModel for saving.
 */
using System;
using System.Collections.Generic;
using CALVAREN.WorldMap.Grid.Models;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataGridFloor
    {
        public List<DataFloorTile> FloorTiles = new();
        
        public DataGridFloorModel GetSerializableModel()
        {
            // The model array has the same length and order as FloorTiles, so an empty list gives
            // an empty array rather than null.
            DataGridFloorModel model = new DataGridFloorModel();
            model.floorTiles = new DataFloorTileModel[FloorTiles.Count];
            for (var index = 0; index < FloorTiles.Count; index++)
            {
                DataFloorTile floorTile = FloorTiles[index];
                model.floorTiles[index] = floorTile.GetSerializableModel();
            }

            return model;
        }
    }
}
