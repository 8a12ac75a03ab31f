/*
 * Keeps a list of wall sections and a lookup from wall segment position to section. A private
 * method goes through every segment that an IGridWallRead reports.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Visibility;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers.Walls
{
    public class MapWallSectionManager
    {
        private List<DataWallSection> _wallSections = new List<DataWallSection>();
        /// <summary>
        /// Each wall segment position maps to one section.
        /// </summary>
        private Dictionary<DataWallSegmentPosition, DataWallSection> _wallPositionToWallSection = new Dictionary<DataWallSegmentPosition, DataWallSection>();

        
        
        /// <summary>
        /// Starts a set of segment positions and goes through all segments from the given grid
        /// wall.
        /// </summary>
        private void CalculateWallSections(IGridWallRead gridWall)
        {
            // Cluster wall segments into sections
            HashSet<DataWallSegmentPosition> allWalls = new HashSet<DataWallSegmentPosition>();
            foreach (var wallSegment in gridWall.GetAllSegments())
            {
            }
        }
    }
}
