/*
 * Holds a terrain tile position that can be built from raw ints, a GridCoordinate, a model or the
 * model's "x,y,z" string, and saves through GridCoordinateModel. It converts to a Unity Vector3
 * and moves by terrain or plain GridCoordinate offsets.
 */
using System;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid.Models;
using UnityEngine;

namespace CALVAREN.WorldMap.Grid
{
    /// <summary>
    /// A cell position on the terrain tile grid, compared by value; kept apart from the other grids' coordinates,
    /// widened to <see cref="GridCoordinate"/> implicitly.
    /// </summary>
    [Serializable]
    public struct GridTerrainCoordinate : IEquatable<GridTerrainCoordinate>, IModelSerializable<GridCoordinateModel>
    {
        public int x;
        public int y;
        public int z;

        /// <summary>
        /// zero is the origin tile. right and forward are the +x and +z unit steps, which are also
        /// the NE and NW offsets.
        /// </summary>
        public static readonly GridTerrainCoordinate zero = new GridTerrainCoordinate(0, 0, 0);
        public static readonly GridTerrainCoordinate right = new GridTerrainCoordinate(1, 0, 0);
        public static readonly GridTerrainCoordinate forward = new GridTerrainCoordinate(0, 0, 1);

        public GridTerrainCoordinate(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public GridTerrainCoordinate(GridCoordinate coordinate) : this(coordinate.x, coordinate.y, coordinate.z)
        {
        }

        public GridTerrainCoordinate(GridCoordinateModel model) : this(model.pos[0], model.pos[1], model.pos[2])
        {
        }

        /// <summary>From the "x,y,z" form of <see cref="GridCoordinateModel.SerializeCustom"/>.</summary>
        public GridTerrainCoordinate(string serializedData) : this(new GridCoordinateModel(serializedData))
        {
        }

        public GridCoordinateModel GetSerializableModel()
        {
            return new GridCoordinateModel(x, y, z);
        }

        /// <summary>
        /// Gives the same numbers as floats, with no tile size or offset applied.
        /// </summary>
        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }

        public static GridTerrainCoordinate operator +(GridTerrainCoordinate a, GridTerrainCoordinate b) => new GridTerrainCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);
        /// <summary>
        /// For example, (4, 0, 7) plus the NORTH offset (1, 0, 1) is (5, 0, 8), and the result is
        /// still a terrain coordinate.
        /// </summary>
        public static GridTerrainCoordinate operator +(GridTerrainCoordinate a, GridCoordinate b) => new GridTerrainCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);

        public static implicit operator GridCoordinate(GridTerrainCoordinate a) => new GridCoordinate(a.x, a.y, a.z);

        public bool Equals(GridTerrainCoordinate other) => x == other.x && y == other.y && z == other.z;

        public override bool Equals(object obj) => obj is GridTerrainCoordinate other && Equals(other);

        /// <summary>
        /// The hash is consistent with Equals, but it is seeded per process, so it must not be
        /// stored.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        /// <summary>
        /// This is a display form only; the string constructor reads the comma form from
        /// GridCoordinateModel instead.
        /// </summary>
        public override string ToString() => $"({x}, {y}, {z})";
    }
}
