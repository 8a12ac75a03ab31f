/*
 * Serializable wind event data: a source point with range, strength and duration.
 */
using System;
using UnityEngine;

namespace Moonfrost
{
    [Serializable]
    public struct DynamicWindMessage : IEquatable<DynamicWindMessage>
    {
        public float Range;
        public float Strength;
        public float Duration;
        public Vector3 Source;

        /// <summary>
        /// Explicit implementation, so it is reached through IEquatable; floats compare exactly,
        /// while Source uses Unity's Vector3 ==, which tolerates tiny differences.
        /// </summary>
        bool IEquatable<DynamicWindMessage>.Equals(DynamicWindMessage other)
        {
            return Range == other.Range && Strength == other.Strength && Duration == other.Duration && Source == other.Source;
        }
    }
}
