/*
 * Saved form of a map's walls: an array of segment models written as one string with '|' between
 * segments. It can be parsed back from such a string and rebuilt into a DataGridWall.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    public class DataGridWallModel
    {
        public DataWallSegmentModel[] segments;
        
        public DataGridWallModel() {}

        public DataGridWallModel(string serializedData)
        {
            // Null or empty text gives no segments, which matches the empty string Serialize
            // produces for an empty array.
            if (string.IsNullOrEmpty(serializedData))
            {
                segments = Array.Empty<DataWallSegmentModel>();
                return;
            }
            
            // Each piece is handed to DataWallSegmentModel, which splits it further on '.', so
            // segment text must not contain '|'.
            string[] splitString = serializedData.Split("|");
            segments = new DataWallSegmentModel[splitString.Length];
            for (int i = 0; i < splitString.Length; i++)
            {
                segments[i] = new DataWallSegmentModel(splitString[i]);
            }
        }

        public string Serialize()
        {
            StringBuilder builder = new StringBuilder();
            for (var index = 0; index < segments.Length; index++)
            {
                DataWallSegmentModel model = segments[index];
                builder.Append(model.SerializeCustom());
                if (index < segments.Length - 1)
                {
                    builder.Append("|");
                }
            }

            return builder.ToString();
        }

        public DataGridWall GetData()
        {
            DataGridWall dataGridWall = new DataGridWall();
            // The capacity is preset from the array, and the order is kept from the string.
            dataGridWall.Segments = new List<DataWallSegment>(segments.Length);
            for (int i = 0; i < segments.Length; i++)
            {
                dataGridWall.Segments.Add(segments[i].GetData());
            }
            
            return dataGridWall;
        }
    }
}
