/*
 * Integer x, y, z position on the wall grid, compared by value: equality, hashing and == all check
 * the three axes. It converts to and from GridCoordinateModel for saving and to a Vector3 with the
 * same numbers. It can be shifted, axis by axis, by another wall coordinate or by a
 * GridCoordinate.
 */
using System;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid.Models;
using UnityEngine;

namespace CALVAREN.WorldMap.Grid
{
    /// <summary>
    /// A cell position on the wall (tile corner) grid, compared by value; kept apart from the other grids' coordinates.
    /// </summary>
    [Serializable]
    public struct GridWallCoordinate : IEquatable<GridWallCoordinate>, IModelSerializable<GridCoordinateModel>
    {
        public int x;
        public int y;
        public int z;

        /// <summary>
        /// Unit steps along each axis, with up and down on y; for example (2, 0, 3) + right gives
        /// (3, 0, 3).
        /// </summary>
        public static readonly GridWallCoordinate up = new GridWallCoordinate(0, 1, 0);
        public static readonly GridWallCoordinate down = new GridWallCoordinate(0, -1, 0);
        public static readonly GridWallCoordinate left = new GridWallCoordinate(-1, 0, 0);
        public static readonly GridWallCoordinate right = new GridWallCoordinate(1, 0, 0);
        public static readonly GridWallCoordinate forward = new GridWallCoordinate(0, 0, 1);
        public static readonly GridWallCoordinate back = new GridWallCoordinate(0, 0, -1);

        public GridWallCoordinate(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Reads the first three entries of model.pos as x, y and z, so the array must hold at
        /// least three.
        /// </summary>
        public GridWallCoordinate(GridCoordinateModel model) : this(model.pos[0], model.pos[1], model.pos[2])
        {
        }

        public GridCoordinateModel GetSerializableModel()
        {
            return new GridCoordinateModel(x, y, z);
        }

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }

        public static GridWallCoordinate operator +(GridWallCoordinate a, GridWallCoordinate b) => new GridWallCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);
        /// <summary>
        /// The sum stays a wall coordinate: a GridCoordinate is added as a plain offset, with no
        /// conversion between the grids.
        /// </summary>
        public static GridWallCoordinate operator +(GridWallCoordinate a, GridCoordinate b) => new GridWallCoordinate(a.x + b.x, a.y + b.y, a.z + b.z);

        public static bool operator ==(GridWallCoordinate a, GridWallCoordinate b) => a.Equals(b);
        public static bool operator !=(GridWallCoordinate a, GridWallCoordinate b) => !a.Equals(b);

        public bool Equals(GridWallCoordinate other) => x == other.x && y == other.y && z == other.z;

        public override bool Equals(object obj) => obj is GridWallCoordinate other && Equals(other);

        /// <summary>
        /// Hashes the same three fields that Equals compares, so equal coordinates share a hash and
        /// work as dictionary keys.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public override string ToString() => $"({x}, {y}, {z})";
    }
}
