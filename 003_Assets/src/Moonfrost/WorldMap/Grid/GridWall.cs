/*
 * Stores wall segments in the list of a DataGridWall and indexes them by every cell each segment
 * covers, so a lookup by coordinate is a dictionary hit. RefreshGrid swaps in a new data object
 * and rebuilds the index from scratch. AddWallSegment and RemoveWallSegment edit the list and the
 * index together so the two stay matched. These edits, GetAllSegments, the copy and the
 * serialisable model need RefreshGrid to have run with non-null data first.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN.WorldMap.Grid;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.WorldMap.Grid
{
    public class GridWall : IGridWallRead
    {
        /// <summary>
        /// Maps each cell to the segments covering it; a segment spanning several cells appears in
        /// each cell's list, and cells with no segments have no key.
        /// </summary>
        private Dictionary<GridWallCoordinate, List<DataWallSegment>> _wallSegmentGrid = new Dictionary<GridWallCoordinate, List<DataWallSegment>>();
        private DataGridWall _dataGridWall;

        public void RefreshGrid(DataGridWall dataGridWall)
        {
            _dataGridWall = dataGridWall;

            // Cleared even for null data, leaving an empty index.
            _wallSegmentGrid.Clear();

            if (_dataGridWall != null)
            {
                foreach (DataWallSegment wallSegment in _dataGridWall.Segments)
                {
                    CacheWallSegment(wallSegment);
                }   
            }
        }

        public void CleanUp()
        {
            _dataGridWall = null;
            _wallSegmentGrid.Clear();           
        }
        
        /// <summary>
        /// Returns the live cached list, or null rather than an empty sequence for a cell no
        /// segment covers.
        /// </summary>
        public IEnumerable<DataWallSegment> GetWallSegmentsInCoordinate(GridWallCoordinate coordinate)
        {
            // Assume that _wallSegmentGrid is indeed cached already        
            if (_wallSegmentGrid.TryGetValue(coordinate, out List<DataWallSegment> wallSegments))
            {
                return wallSegments;
            }
            
            return null;
        }
        
        public IEnumerable<DataWallSegment> GetAllSegments()
        {
            // ToArray takes a snapshot, so callers can add or remove segments while iterating.
            foreach (DataWallSegment wallSegment in _dataGridWall.Segments.ToArray())
            {
                yield return wallSegment;
            }
        }

        /// <summary>
        /// Rejects a segment whose Position equals one already stored, logging an error and
        /// returning false.
        /// </summary>
        public bool AddWallSegment(DataWallSegment wallSegment)
        {
            if (TryGetWallSegmentPosition(wallSegment.Position, out var _))
            {
                Debug.LogError("Trying to add wall segment that already exists in grid");
                return false;
            }
            
            _dataGridWall.Segments.Add(wallSegment);
            CacheWallSegment(wallSegment);
            return true;
        }

        /// <summary>
        /// Returns the removed segment, or null with an error logged when no segment has that
        /// position.
        /// </summary>
        public DataWallSegment RemoveWallSegment(DataWallSegmentPosition wallSegmentPosition)
        {
            if (!TryGetWallSegmentPosition(wallSegmentPosition, out DataWallSegment result))
            {
                Debug.LogError("Trying to remove wall segment that does not exist in grid");
                return null;
            }
            
            _dataGridWall.Segments.Remove(result);
            UncacheWallSegment(result);
            
            return result;
        }

        /// <summary>
        /// Only the bottom-left cell's list is searched: every segment is cached in the cell at its
        /// bottom-left corner, so a match must be there.
        /// </summary>
        public bool TryGetWallSegmentPosition(DataWallSegmentPosition wallSegmentPosition, out DataWallSegment result)
        {
            if (_wallSegmentGrid.TryGetValue(wallSegmentPosition.BottomLeftCoordinate, out List<DataWallSegment> wallSegments))
            {
                foreach (DataWallSegment wallSegment in wallSegments)
                {
                    if (wallSegmentPosition == wallSegment.Position)
                    {
                        result = wallSegment;
                        return true;                        
                    }
                }
            }

            result = null;
            return false;
        }

        public int GetWallSegmentCountInCoordinate(GridWallCoordinate coordinate)
        {
            if (_wallSegmentGrid.TryGetValue(coordinate, out List<DataWallSegment> wallSegments))
            {
                return wallSegments.Count;
            }
            
            return 0;
        }
        
        /// <summary>
        /// Each segment is passed through Copy into a fresh DataGridWall instead of sharing the
        /// stored objects.
        /// </summary>
        public DataGridWall GetDataCopy()
        {
            DataGridWall gridWallCopy = new DataGridWall();
            
            foreach (DataWallSegment wallSegment in _dataGridWall.Segments)
            {
                gridWallCopy.Segments.Add(wallSegment.Copy());
            }

            return gridWallCopy;
        }

        /// <summary>
        /// Adds the segment to each cell of its inclusive box; e.g. bottom-left (0,0,0) to
        /// top-right (1,0,2) covers 2 × 1 × 3 = 6 cells.
        /// </summary>
        private void CacheWallSegment(DataWallSegment segment)
        {
            DataWallSegmentPosition position = segment.Position;
            for (int x = position.BottomLeftCoordinate.x; x <= position.TopRightCoordinate.x; x++)
            {
                for (int y = position.BottomLeftCoordinate.y; y <= position.TopRightCoordinate.y; y++)
                {
                    for (int z = position.BottomLeftCoordinate.z; z <= position.TopRightCoordinate.z; z++)
                    {
                        CacheWallSegmentCoordinate(new GridWallCoordinate(x, y, z), segment);
                    }   
                }
            }
        }
        
        /// <summary>
        /// Walks the same box as CacheWallSegment, so it must see the same Position that was
        /// cached.
        /// </summary>
        private void UncacheWallSegment(DataWallSegment segment)
        {
            DataWallSegmentPosition position = segment.Position;
            for (int x = position.BottomLeftCoordinate.x; x <= position.TopRightCoordinate.x; x++)
            {
                for (int y = position.BottomLeftCoordinate.y; y <= position.TopRightCoordinate.y; y++)
                {
                    for (int z = position.BottomLeftCoordinate.z; z <= position.TopRightCoordinate.z; z++)
                    {
                        UncacheWallSegmentCoordinate(new GridWallCoordinate(x, y, z), segment);
                    }   
                }
            }
        }
        
        private void CacheWallSegmentCoordinate(GridWallCoordinate coordinate, DataWallSegment segment)
        {
            if (!_wallSegmentGrid.ContainsKey(coordinate))
            {
                _wallSegmentGrid.Add(coordinate, new List<DataWallSegment>());
            }

            _wallSegmentGrid[coordinate].Add(segment);
        }

        /// <summary>
        /// Drops a cell's key once its list is empty, so counts return 0 and lookups return null
        /// there.
        /// </summary>
        private void UncacheWallSegmentCoordinate(GridWallCoordinate coordinate, DataWallSegment segment)
        {
            if (_wallSegmentGrid.TryGetValue(coordinate, out List<DataWallSegment> wallSegments))
            {
                wallSegments.Remove(segment);
                if (wallSegments.Count <= 0)
                {
                    _wallSegmentGrid.Remove(coordinate);
                }
            }
        }

        public DataGridWallModel GetSerializableModel() => _dataGridWall.GetSerializableModel();
    }
}
