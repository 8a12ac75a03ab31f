using System.Collections.Generic;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap.Data;

namespace Moonfrost.WorldMap.Grid
{
    /// <summary>Read access to the floor tiles of one or more floor grids.</summary>
    public interface IGridFloorRead
    {
        IEnumerable<DataFloorTile> GetAll();
        /// <summary>
        /// Returns false when no floor tile is at the position, and then the out value is not to be
        /// used.
        /// </summary>
        bool TryGetFloorTile(GridFloorCoordinate floorPosition, out DataFloorTile dataFloorTile);
    }
}
