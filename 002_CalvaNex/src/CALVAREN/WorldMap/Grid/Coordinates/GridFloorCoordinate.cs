/*
 * Builds floor cell positions from raw ints, a GridCoordinate, a model or the model's "x,y,z"
 * string, and saves them through GridCoordinateModel. Min, Max and the mixed + operator reuse
 * GridCoordinate values, so offsets from InfoDirection can move a floor position without losing
 * the floor type.
 */
using System;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid.Models;

namespace CALVAREN.WorldMap.Grid.Coordinates
{
    /// <summary>
    /// A cell position on the floor grid, compared by value; kept apart from the other grids' coordinates,
    /// widened to <see cref="GridCoordinate"/> implicitly.
    /// </summary>
    [Serializable]
    public struct GridFloorCoordinate : IEquatable<GridFloorCoordinate>, IModelSerializable<GridCoordinateModel>
    {
        public int x;
        public int y;
        public int z;

        /// <summary>
        /// Unit steps: right (+x) matches the NE offset and forward (+z) matches the NW offset of
        /// InfoDirection.GetGridOffset.
        /// </summary>
        public static readonly GridFloorCoordinate up = new GridFloorCoordinate(0, 1, 0);
        public static readonly GridFloorCoordinate down = new GridFloorCoordinate(0, -1, 0);
        public static readonly GridFloorCoordinate left = new GridFloorCoordinate(-1, 0, 0);
        public static readonly GridFloorCoordinate right = new GridFloorCoordinate(1, 0, 0);
        public static readonly GridFloorCoordinate forward = new GridFloorCoordinate(0, 0, 1);
        public static readonly GridFloorCoordinate back = new GridFloorCoordinate(0, 0, -1);

        public GridFloorCoordinate(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public GridFloorCoordinate(GridCoordinate coordinate) : this(coordinate.x, coordinate.y, coordinate.z)
        {
        }

        public GridFloorCoordinate(GridCoordinateModel model) : this(model.pos[0], model.pos[1], model.pos[2])
        {
        }

        /// <summary>From the "x,y,z" form of <see cref="GridCoordinateModel.SerializeCustom"/>.</summary>
        public GridFloorCoordinate(string serializedData) : this(new GridCoordinateModel(serializedData))
        {
        }

        public GridCoordinateModel GetSerializableModel()
        {
            return new GridCoordinateModel(x, y, z);
        }

        /// <summary>
        /// Min and Max work per axis, so the result can differ from both inputs; for example,
        /// Min((1, 5, 2), (3, 0, 4)) is (1, 0, 2).
        /// </summary>
        public static GridFloorCoordinate Min(GridFloorCoordinate a, GridFloorCoordinate b) => new GridFloorCoordinate(GridCoordinate.Min(a, b));
        public static GridFloorCoordinate Max(GridFloorCoordinate a, GridFloorCoordinate b) => new GridFloorCoordinate(GridCoordinate.Max(a, b));

        public static GridFloorCoordinate operator +(GridFloorCoordinate a, GridFloorCoordinate b) => new GridFloorCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);
        /// <summary>
        /// Floor plus offset stays a floor coordinate. Offset plus floor widens the floor value and
        /// returns a plain GridCoordinate instead.
        /// </summary>
        public static GridFloorCoordinate operator +(GridFloorCoordinate a, GridCoordinate b) => new GridFloorCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);

        public static bool operator ==(GridFloorCoordinate a, GridFloorCoordinate b) => a.Equals(b);
        public static bool operator !=(GridFloorCoordinate a, GridFloorCoordinate b) => !a.Equals(b);

        /// <summary>
        /// There is no conversion back, so narrowing goes through the GridCoordinate constructor.
        /// </summary>
        public static implicit operator GridCoordinate(GridFloorCoordinate a) => new GridCoordinate(a.x, a.y, a.z);

        public bool Equals(GridFloorCoordinate other) => x == other.x && y == other.y && z == other.z;

        public override bool Equals(object obj) => obj is GridFloorCoordinate other && Equals(other);

        /// <summary>
        /// The hash matches Equals, so the type works as a dictionary key. HashCode.Combine is
        /// seeded per process, however, so the hash must not be stored.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        /// <summary>
        /// The "(x, y, z)" text is for display only; the string constructor expects the "x,y,z"
        /// form instead.
        /// </summary>
        public override string ToString() => $"({x}, {y}, {z})";
    }
}
