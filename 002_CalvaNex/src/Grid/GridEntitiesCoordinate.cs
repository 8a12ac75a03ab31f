using System;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid.Models;
using UnityEngine;

namespace CALVAREN.WorldMap.Grid
{
    /// <summary>
    /// A cell position on the entity (item placement, 4 cells per terrain tile side) grid, compared by value; kept apart from the other grids' coordinates,
    /// widened to <see cref="GridCoordinate"/> implicitly and narrowed from it explicitly.
    /// </summary>
    [Serializable]
    public struct GridEntitiesCoordinate : IEquatable<GridEntitiesCoordinate>, IModelSerializable<GridCoordinateModel>
    {
        public int x;
        public int y;
        public int z;

        public static readonly GridEntitiesCoordinate zero = new GridEntitiesCoordinate(0, 0, 0);
        public static readonly GridEntitiesCoordinate one = new GridEntitiesCoordinate(1, 1, 1);
        public static readonly GridEntitiesCoordinate up = new GridEntitiesCoordinate(0, 1, 0);
        public static readonly GridEntitiesCoordinate down = new GridEntitiesCoordinate(0, -1, 0);
        public static readonly GridEntitiesCoordinate left = new GridEntitiesCoordinate(-1, 0, 0);
        public static readonly GridEntitiesCoordinate right = new GridEntitiesCoordinate(1, 0, 0);
        public static readonly GridEntitiesCoordinate forward = new GridEntitiesCoordinate(0, 0, 1);
        public static readonly GridEntitiesCoordinate back = new GridEntitiesCoordinate(0, 0, -1);

        public GridEntitiesCoordinate(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public GridEntitiesCoordinate(GridCoordinate coordinate) : this(coordinate.x, coordinate.y, coordinate.z)
        {
        }

        public GridEntitiesCoordinate(GridCoordinateModel model) : this(model.pos[0], model.pos[1], model.pos[2])
        {
        }

        /// <summary>From the "x,y,z" form of <see cref="GridCoordinateModel.SerializeCustom"/>.</summary>
        public GridEntitiesCoordinate(string serializedData) : this(new GridCoordinateModel(serializedData))
        {
        }

        public GridCoordinateModel GetSerializableModel()
        {
            return new GridCoordinateModel(x, y, z);
        }

        public void DeserializeFromModel(GridCoordinateModel model)
        {
            x = model.pos[0];
            y = model.pos[1];
            z = model.pos[2];
        }

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }

        public static GridEntitiesCoordinate Min(GridEntitiesCoordinate a, GridEntitiesCoordinate b) => new GridEntitiesCoordinate(GridCoordinate.Min((GridCoordinate)a, (GridCoordinate)b));
        public static GridEntitiesCoordinate Max(GridEntitiesCoordinate a, GridEntitiesCoordinate b) => new GridEntitiesCoordinate(GridCoordinate.Max((GridCoordinate)a, (GridCoordinate)b));

        public static GridEntitiesCoordinate operator +(GridEntitiesCoordinate a, GridEntitiesCoordinate b) => new GridEntitiesCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);
        public static GridEntitiesCoordinate operator +(GridEntitiesCoordinate a, GridCoordinate b) => new GridEntitiesCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);
        public static GridEntitiesCoordinate operator -(GridEntitiesCoordinate a, GridEntitiesCoordinate b) => new GridEntitiesCoordinate(a.x - b.x, a.y - b.y, a.z - b.z);
        public static GridEntitiesCoordinate operator -(GridEntitiesCoordinate a, GridCoordinate b) => new GridEntitiesCoordinate(a.x - b.x, a.y - b.y, a.z - b.z);
        public static GridEntitiesCoordinate operator *(GridEntitiesCoordinate a, int factor) => new GridEntitiesCoordinate(a.x * factor, a.y * factor, a.z * factor);
        public static GridEntitiesCoordinate operator *(int factor, GridEntitiesCoordinate a) => a * factor;

        public static bool operator ==(GridEntitiesCoordinate a, GridEntitiesCoordinate b) => a.Equals(b);
        public static bool operator !=(GridEntitiesCoordinate a, GridEntitiesCoordinate b) => !a.Equals(b);

        public static implicit operator GridCoordinate(GridEntitiesCoordinate a) => new GridCoordinate(a.x, a.y, a.z);
        public static explicit operator GridEntitiesCoordinate(GridCoordinate a) => new GridEntitiesCoordinate(a.x, a.y, a.z);

        public bool Equals(GridEntitiesCoordinate other) => x == other.x && y == other.y && z == other.z;

        public override bool Equals(object obj) => obj is GridEntitiesCoordinate other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public override string ToString() => $"({x}, {y}, {z})";
    }
}
