using System;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid.Models;
using UnityEngine;

namespace CALVAREN.WorldMap.Grid
{
    /// <summary>
    /// A cell position on the terrain visual (between terrain tile centres) grid, compared by value; kept apart from the other grids' coordinates,
    /// widened to <see cref="GridCoordinate"/> implicitly and narrowed from it explicitly.
    /// </summary>
    [Serializable]
    public struct GridTerrainVisualCoordinate : IEquatable<GridTerrainVisualCoordinate>, IModelSerializable<GridCoordinateModel>
    {
        public int x;
        public int y;
        public int z;

        public static readonly GridTerrainVisualCoordinate zero = new GridTerrainVisualCoordinate(0, 0, 0);
        public static readonly GridTerrainVisualCoordinate one = new GridTerrainVisualCoordinate(1, 1, 1);
        public static readonly GridTerrainVisualCoordinate up = new GridTerrainVisualCoordinate(0, 1, 0);
        public static readonly GridTerrainVisualCoordinate down = new GridTerrainVisualCoordinate(0, -1, 0);
        public static readonly GridTerrainVisualCoordinate left = new GridTerrainVisualCoordinate(-1, 0, 0);
        public static readonly GridTerrainVisualCoordinate right = new GridTerrainVisualCoordinate(1, 0, 0);
        public static readonly GridTerrainVisualCoordinate forward = new GridTerrainVisualCoordinate(0, 0, 1);
        public static readonly GridTerrainVisualCoordinate back = new GridTerrainVisualCoordinate(0, 0, -1);

        public GridTerrainVisualCoordinate(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public GridTerrainVisualCoordinate(GridCoordinate coordinate) : this(coordinate.x, coordinate.y, coordinate.z)
        {
        }

        public GridTerrainVisualCoordinate(GridCoordinateModel model) : this(model.pos[0], model.pos[1], model.pos[2])
        {
        }

        /// <summary>From the "x,y,z" form of <see cref="GridCoordinateModel.SerializeCustom"/>.</summary>
        public GridTerrainVisualCoordinate(string serializedData) : this(new GridCoordinateModel(serializedData))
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

        public static GridTerrainVisualCoordinate Min(GridTerrainVisualCoordinate a, GridTerrainVisualCoordinate b) => new GridTerrainVisualCoordinate(GridCoordinate.Min((GridCoordinate)a, (GridCoordinate)b));
        public static GridTerrainVisualCoordinate Max(GridTerrainVisualCoordinate a, GridTerrainVisualCoordinate b) => new GridTerrainVisualCoordinate(GridCoordinate.Max((GridCoordinate)a, (GridCoordinate)b));

        public static GridTerrainVisualCoordinate operator +(GridTerrainVisualCoordinate a, GridTerrainVisualCoordinate b) => new GridTerrainVisualCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);
        public static GridTerrainVisualCoordinate operator +(GridTerrainVisualCoordinate a, GridCoordinate b) => new GridTerrainVisualCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);
        public static GridTerrainVisualCoordinate operator -(GridTerrainVisualCoordinate a, GridTerrainVisualCoordinate b) => new GridTerrainVisualCoordinate(a.x - b.x, a.y - b.y, a.z - b.z);
        public static GridTerrainVisualCoordinate operator -(GridTerrainVisualCoordinate a, GridCoordinate b) => new GridTerrainVisualCoordinate(a.x - b.x, a.y - b.y, a.z - b.z);
        public static GridTerrainVisualCoordinate operator *(GridTerrainVisualCoordinate a, int factor) => new GridTerrainVisualCoordinate(a.x * factor, a.y * factor, a.z * factor);
        public static GridTerrainVisualCoordinate operator *(int factor, GridTerrainVisualCoordinate a) => a * factor;

        public static bool operator ==(GridTerrainVisualCoordinate a, GridTerrainVisualCoordinate b) => a.Equals(b);
        public static bool operator !=(GridTerrainVisualCoordinate a, GridTerrainVisualCoordinate b) => !a.Equals(b);

        public static implicit operator GridCoordinate(GridTerrainVisualCoordinate a) => new GridCoordinate(a.x, a.y, a.z);
        public static explicit operator GridTerrainVisualCoordinate(GridCoordinate a) => new GridTerrainVisualCoordinate(a.x, a.y, a.z);

        public bool Equals(GridTerrainVisualCoordinate other) => x == other.x && y == other.y && z == other.z;

        public override bool Equals(object obj) => obj is GridTerrainVisualCoordinate other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public override string ToString() => $"({x}, {y}, {z})";
    }
}
