/*
 * Presents several GridWall instances as one read-only wall grid. Each query walks the walls in
 * array order and merges their answers: it yields segments lazily, sums counts and returns the
 * first position match. The array is held by reference, so later changes to its elements show up
 * in queries.
 */
using System.Collections.Generic;
using CALVAREN.WorldMap.Grid;
using Moonfrost.WorldMap.Data;

namespace Moonfrost.WorldMap.Grid
{
    public class GridWallCombined : IGridWallRead
    {
        private GridWall[] _gridWalls;
        
        public GridWallCombined(GridWall[] gridWalls)
        {
            _gridWalls = gridWalls;
        }
        
        /// <summary>
        /// Iterator: nothing runs until the caller enumerates, and segments come out wall by wall
        /// in array order.
        /// </summary>
        public IEnumerable<DataWallSegment> GetWallSegmentsInCoordinate(GridWallCoordinate coordinate)
        {
            foreach (var w in _gridWalls)
            {
                var wallSegments = w.GetWallSegmentsInCoordinate(coordinate);
                // A null answer from one wall counts as no segments, so that wall is skipped.
                if (wallSegments == null)
                {
                    continue;
                }
                else
                {
                    foreach (var result in wallSegments)
                    {
                        yield return result;
                    }
                }
            }
        }
        
        public IEnumerable<DataWallSegment> GetAllSegments()
        {
            foreach (var w in _gridWalls)
            {
                foreach (var result in w.GetAllSegments())
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Sums across walls. For example, 2 segments in the first wall and 1 in the second give 3,
        /// and an empty array gives 0.
        /// </summary>
        public int GetWallSegmentCountInCoordinate(GridWallCoordinate coordinate)
        {
            int count = 0;
            foreach (var w in _gridWalls)
            {
                count += w.GetWallSegmentCountInCoordinate(coordinate);
            }
            return count;
        }

        /// <summary>
        /// Earlier walls take precedence: the first wall that finds the position supplies the
        /// result. If none does, result is null and the method returns false.
        /// </summary>
        public bool TryGetWallSegmentPosition(DataWallSegmentPosition wallSegmentPosition, out DataWallSegment result)
        {
            foreach (var w in _gridWalls)
            {
                if (w.TryGetWallSegmentPosition(wallSegmentPosition, out result))
                {
                    return true;
                }
            }
            result = null;
            return false;
        }
    }
}
