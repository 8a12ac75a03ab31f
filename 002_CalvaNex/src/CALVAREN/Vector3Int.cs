/*
 * Integer x, y, z triple that is equal to another only when all three fields match; GridCoordinate
 * converts to it with an explicit cast.
 */
using System;

namespace CALVAREN
{
    [Serializable]
    public struct Vector3Int : IEquatable<Vector3Int>
    {
        public int x;
        public int y;
        public int z;

        public Vector3Int(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public bool Equals(Vector3Int other) => x == other.x && y == other.y && z == other.z;
    }
}
