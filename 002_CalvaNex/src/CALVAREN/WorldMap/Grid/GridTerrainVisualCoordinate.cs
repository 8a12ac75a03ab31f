using System;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid.Models;

namespace CALVAREN.WorldMap.Grid
{
    /// <summary>
    /// A cell position on the terrain visual (between terrain tile centres) grid, compared by value; kept apart from the other grids' coordinates,
    /// widened to <see cref="GridCoordinate"/> implicitly.
    /// </summary>
    [Serializable]
    public struct GridTerrainVisualCoordinate : IEquatable<GridTerrainVisualCoordinate>, IModelSerializable<GridCoordinateModel>
    {
        public int x;
        public int y;
        public int z;

        public GridTerrainVisualCoordinate(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Copies components as they are; no conversion between grid scales happens here.
        /// </summary>
        public GridTerrainVisualCoordinate(GridCoordinate coordinate) : this(coordinate.x, coordinate.y, coordinate.z)
        {
        }

        public GridCoordinateModel GetSerializableModel()
        {
            return new GridCoordinateModel(x, y, z);
        }

        /// <summary>
        /// Copies components unchanged; there is no scaling to other grids.
        /// </summary>
        public static implicit operator GridCoordinate(GridTerrainVisualCoordinate a) => new GridCoordinate(a.x, a.y, a.z);

        public bool Equals(GridTerrainVisualCoordinate other) => x == other.x && y == other.y && z == other.z;

        public override bool Equals(object obj) => obj is GridTerrainVisualCoordinate other && Equals(other);

        /// <summary>
        /// Hashes the same three components that Equals compares.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public override string ToString() => $"({x}, {y}, {z})";
    }
}
