/*
 * Common position type of the map grids: the per-grid coordinate structs widen to it and are built
 * from it, and InfoDirection's offsets and rotations work on it. Values are saved through
 * GridCoordinateModel or its comma-separated string, combined per axis, and compared either
 * exactly or with all-axis box tests.
 */
using System;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid.Models;

namespace CALVAREN.WorldMap.Grid
{
    /// <summary>
    /// A cell position on a map grid (x, z horizontal, y up), compared by value.
    /// </summary>
    [Serializable]
    public struct GridCoordinate : IEquatable<GridCoordinate>, IModelSerializable<GridCoordinateModel>, ISerializable
    {
        public int x;
        public int y;
        public int z;

        /// <summary>
        /// GetGridOffset returns zero for a value that is not a direction.
        /// </summary>
        public static readonly GridCoordinate zero = new GridCoordinate(0, 0, 0);
        public static readonly GridCoordinate one = new GridCoordinate(1, 1, 1);
        public static readonly GridCoordinate up = new GridCoordinate(0, 1, 0);
        public static readonly GridCoordinate down = new GridCoordinate(0, -1, 0);
        public static readonly GridCoordinate left = new GridCoordinate(-1, 0, 0);
        public static readonly GridCoordinate right = new GridCoordinate(1, 0, 0);
        public static readonly GridCoordinate forward = new GridCoordinate(0, 0, 1);
        public static readonly GridCoordinate back = new GridCoordinate(0, 0, -1);

        public GridCoordinate(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>A horizontal size or position (y = 0).</summary>
        public GridCoordinate(int x, int z) : this(x, 0, z)
        {
        }

        /// <summary>
        /// Reads pos[0], pos[1] and pos[2] as x, y and z.
        /// </summary>
        public GridCoordinate(GridCoordinateModel model) : this(model.pos[0], model.pos[1], model.pos[2])
        {
        }

        /// <summary>From the "x,y,z" form of <see cref="GridCoordinateModel.SerializeCustom"/>.</summary>
        public GridCoordinate(string serializedData) : this(new GridCoordinateModel(serializedData))
        {
        }

        public GridCoordinateModel GetSerializableModel()
        {
            return new GridCoordinateModel(x, y, z);
        }

        /// <summary>The "x,y,z" form that <see cref="GridCoordinate(string)"/> reads back.</summary>
        public string SerializeJSON()
        {
            return GetSerializableModel().SerializeCustom();
        }

        /// <summary>
        /// Writes to this struct's own fields, so when it is called on a copy, such as a value read
        /// from a property, the change is lost.
        /// </summary>
        public void DeserializeFromModel(GridCoordinateModel model)
        {
            x = model.pos[0];
            y = model.pos[1];
            z = model.pos[2];
        }

        /// <summary>
        /// Min((1, 5, 2), (3, 0, 4)) is (1, 0, 2), and Max of the same pair is (3, 5, 4). These are
        /// the corners of the box around both points, not either input.
        /// </summary>
        public static GridCoordinate Min(GridCoordinate a, GridCoordinate b)
        {
            return new GridCoordinate(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        }

        public static GridCoordinate Max(GridCoordinate a, GridCoordinate b)
        {
            return new GridCoordinate(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        }

        public static GridCoordinate Abs(GridCoordinate a)
        {
            // Math.Abs throws OverflowException when any axis is int.MinValue.
            return new GridCoordinate(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
        }

        public static GridCoordinate operator +(GridCoordinate a, GridCoordinate b) => new GridCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);
        public static GridCoordinate operator -(GridCoordinate a, GridCoordinate b) => new GridCoordinate(a.x - b.x, a.y - b.y, a.z - b.z);
        /// <summary>
        /// Scales a single step into a run: the NORTH offset (1, 0, 1) times 3 is (3, 0, 3).
        /// </summary>
        public static GridCoordinate operator *(GridCoordinate a, int factor) => new GridCoordinate(a.x * factor, a.y * factor, a.z * factor);
        public static GridCoordinate operator *(int factor, GridCoordinate a) => a * factor;

        public static bool operator ==(GridCoordinate a, GridCoordinate b) => a.Equals(b);
        public static bool operator !=(GridCoordinate a, GridCoordinate b) => !a.Equals(b);

        // Comparisons hold only when they hold on every axis (a box test).
        public static bool operator <(GridCoordinate a, GridCoordinate b) => a.x < b.x && a.y < b.y && a.z < b.z;
        /// <summary>
        /// These comparisons are not a total order. For (1, 0, 5) and (2, 0, 3) neither &lt; nor
        /// &gt;= holds, so !(a &lt; b) does not imply a &gt;= b.
        /// </summary>
        public static bool operator >(GridCoordinate a, GridCoordinate b) => a.x > b.x && a.y > b.y && a.z > b.z;
        public static bool operator <=(GridCoordinate a, GridCoordinate b) => a.x <= b.x && a.y <= b.y && a.z <= b.z;
        public static bool operator >=(GridCoordinate a, GridCoordinate b) => a.x >= b.x && a.y >= b.y && a.z >= b.z;

        /// <summary>
        /// Copies the three fields one to one.
        /// </summary>
        public static explicit operator CALVAREN.Vector3Int(GridCoordinate a) => new CALVAREN.Vector3Int(a.x, a.y, a.z);

        public bool Equals(GridCoordinate other) => x == other.x && y == other.y && z == other.z;

        public override bool Equals(object obj) => obj is GridCoordinate other && Equals(other);

        /// <summary>
        /// The hash matches Equals, so the type works as a dictionary key. The per-process seed of
        /// HashCode.Combine means the hash must not be saved.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }
}
