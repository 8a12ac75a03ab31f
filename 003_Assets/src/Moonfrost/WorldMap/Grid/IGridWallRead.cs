using System.Collections.Generic;
using CALVAREN.WorldMap.Grid;
using Moonfrost.WorldMap.Data;

namespace Moonfrost.WorldMap.Grid
{
    /// <summary>Read access to the wall segments of one or more wall grids.</summary>
    public interface IGridWallRead
    {
        IEnumerable<DataWallSegment> GetAllSegments();
        /// <summary>
        /// One wall coordinate can hold several segments. The count method below gives their number
        /// without enumerating them.
        /// </summary>
        IEnumerable<DataWallSegment> GetWallSegmentsInCoordinate(GridWallCoordinate coordinate);
        int GetWallSegmentCountInCoordinate(GridWallCoordinate coordinate);
        bool TryGetWallSegmentPosition(DataWallSegmentPosition wallSegmentPosition, out DataWallSegment result);
    }
}
