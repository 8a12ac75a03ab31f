/*
 * Holds an entity grid position and has fewer helpers than the terrain and floor types: there is
 * no model or string constructor and no Min or Max. It does add subtraction, which gives the
 * offset between two entity cells.
 */
using System;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid.Models;

namespace CALVAREN.WorldMap.Grid
{
    /// <summary>
    /// A cell position on the entity (item placement, 4 cells per terrain tile side) grid, compared by value; kept apart from the other grids' coordinates,
    /// widened to <see cref="GridCoordinate"/> implicitly.
    /// </summary>
    [Serializable]
    public struct GridEntitiesCoordinate : IEquatable<GridEntitiesCoordinate>, IModelSerializable<GridCoordinateModel>
    {
        public int x;
        public int y;
        public int z;

        public static readonly GridEntitiesCoordinate down = new GridEntitiesCoordinate(0, -1, 0);

        public GridEntitiesCoordinate(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Copies the numbers unchanged, so any scaling from terrain coordinates to entity cells
        /// has to be done by the caller first.
        /// </summary>
        public GridEntitiesCoordinate(GridCoordinate coordinate) : this(coordinate.x, coordinate.y, coordinate.z)
        {
        }

        public GridCoordinateModel GetSerializableModel()
        {
            return new GridCoordinateModel(x, y, z);
        }

        public static GridEntitiesCoordinate operator +(GridEntitiesCoordinate a, GridEntitiesCoordinate b) => new GridEntitiesCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);
        /// <summary>
        /// Adding a GridCoordinate offset, such as one from GetGridOffset, keeps the entity type.
        /// </summary>
        public static GridEntitiesCoordinate operator +(GridEntitiesCoordinate a, GridCoordinate b) => new GridEntitiesCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);
        /// <summary>
        /// For example, (5, 0, 2) - (4, 0, 2) gives (1, 0, 0), which is the NE offset.
        /// </summary>
        public static GridEntitiesCoordinate operator -(GridEntitiesCoordinate a, GridEntitiesCoordinate b) => new GridEntitiesCoordinate(a.x - b.x, a.y - b.y, a.z - b.z);

        public static bool operator ==(GridEntitiesCoordinate a, GridEntitiesCoordinate b) => a.Equals(b);
        public static bool operator !=(GridEntitiesCoordinate a, GridEntitiesCoordinate b) => !a.Equals(b);

        public static implicit operator GridCoordinate(GridEntitiesCoordinate a) => new GridCoordinate(a.x, a.y, a.z);

        public bool Equals(GridEntitiesCoordinate other) => x == other.x && y == other.y && z == other.z;

        /// <summary>
        /// This is display text only, and nothing here reads it back.
        /// </summary>
        public override string ToString() => $"({x}, {y}, {z})";
    }
}
