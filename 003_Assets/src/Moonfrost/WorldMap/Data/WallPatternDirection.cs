using System;

namespace Moonfrost.WorldMap.Data
{
    /// <summary>Directions in which a wall corner meets other wall segments; one bit each.</summary>
    [Flags]
    public enum WallPatternDirection
    {
        /// <summary>
        /// Each direction is its own bit, so several can be OR-ed into one value.
        /// </summary>
        None = 0,
        NorthEast = 1 << 0,
        NorthWest = 1 << 1,
        SouthEast = 1 << 2,
        SouthWest = 1 << 3,
        Up = 1 << 4,
        Down = 1 << 5,
    }
}
