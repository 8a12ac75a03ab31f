/*
 * Converts implicitly between Vector3 and this save struct, and to and from "x,y,z" text. Both the
 * string constructor and ToString use the invariant culture. Decimals therefore always use '.',
 * which keeps them from clashing with the ',' separator whatever the locale. For example, (1.5, 0,
 * -2) is written as "1.5,0,-2" and read back the same.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Moonfrost.Serialization.Helpers
{
    /// <summary>A Vector3 kept in saves; its string form is "x,y,z" in the invariant culture.</summary>
    [Serializable]
    public struct SerializableVector3
    {
        public float x;
        public float y;
        public float z;

        public SerializableVector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public SerializableVector3(Vector3 vector) : this(vector.x, vector.y, vector.z)
        {
        }

        public SerializableVector3(string serialized)
        {
            // Fewer than three parts throws IndexOutOfRangeException and a non-numeric part throws
            // FormatException. Parts after the third are ignored.
            string[] parts = serialized.Split(',');
            x = float.Parse(parts[0], CultureInfo.InvariantCulture);
            y = float.Parse(parts[1], CultureInfo.InvariantCulture);
            z = float.Parse(parts[2], CultureInfo.InvariantCulture);
        }

        public static implicit operator Vector3(SerializableVector3 value) => new Vector3(value.x, value.y, value.z);

        public static implicit operator SerializableVector3(Vector3 value) => new SerializableVector3(value);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", x, y, z);
        }
    }
}
