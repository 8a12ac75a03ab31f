/*
 * Saved form of a map's floor: an array of tile models written as one string with '|' between
 * tiles. It can be parsed back from that string and turned into a DataGridFloor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    public class DataGridFloorModel
    {
        public DataFloorTileModel[] floorTiles;
        
        public DataGridFloorModel() {}

        public DataGridFloorModel(string serializedData)
        {
            // Null or empty text means no tiles. This matches Serialize, which returns an empty
            // string for an empty array, so an empty floor survives a round trip.
            if (string.IsNullOrEmpty(serializedData))
            {
                floorTiles = Array.Empty<DataFloorTileModel>();
                return;
            }
            
            // For example, 'A|B' gives two tile models, each parsed by DataFloorTileModel from its
            // own piece, so tile text must not contain '|'.
            string[] splitString = serializedData.Split("|");
            floorTiles = new DataFloorTileModel[splitString.Length];
            for (int i = 0; i < splitString.Length; i++)
            {
                floorTiles[i] = new DataFloorTileModel(splitString[i]);
            }
        }

        public string Serialize()
        {
            StringBuilder builder = new StringBuilder();
            for (var index = 0; index < floorTiles.Length; index++)
            {
                DataFloorTileModel model = floorTiles[index];
                builder.Append(model.Serialize());
                // The separator goes only between tiles, never after the last one.
                if (index < floorTiles.Length - 1)
                {
                    builder.Append("|");
                }
            }

            return builder.ToString();
        }

        public DataGridFloor GetData()
        {
            DataGridFloor dataGridFloor = new DataGridFloor();
            // The list capacity is preset from the array, and the tile order of the string is
            // kept.
            dataGridFloor.FloorTiles = new List<DataFloorTile>(floorTiles.Length);
            for (int i = 0; i < floorTiles.Length; i++)
            {
                dataGridFloor.FloorTiles.Add(floorTiles[i].GetData());
            }
            
            return dataGridFloor;
        }
    }
}
