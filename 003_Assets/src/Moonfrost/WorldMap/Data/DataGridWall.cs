/*
 * Holds every wall segment of a map and converts them, in list order, to a DataGridWallModel whose
 * array matches the list one for one.
 */
using System;
using System.Collections.Generic;
using CALVAREN.WorldMap.Grid.Models;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataGridWall
    {
        public List<DataWallSegment> Segments = new();

        public DataGridWallModel GetSerializableModel()
        {
            DataGridWallModel model = new DataGridWallModel();
            // An empty list yields an empty array rather than null.
            model.segments = new DataWallSegmentModel[Segments.Count];
            for (var index = 0; index < Segments.Count; index++)
            {
                DataWallSegment segment = Segments[index];
                model.segments[index] = segment.GetSerializableModel();
            }

            return model;
        }
    }
}
