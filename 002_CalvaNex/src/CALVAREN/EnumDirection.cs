namespace CALVAREN
{
    /// <summary>
    /// Directions on the map grids, clockwise in steps of 45 degrees as seen by the isometric camera.
    /// NE/SW/NW/SE run along the grid axes (+x, -x, +z, -z); NORTH/SOUTH/EAST/WEST along the grid diagonals.
    /// </summary>
    public enum EnumDirection
    {
        NORTH = 0,
        NE = 1,
        EAST = 2,
        SE = 3,
        SOUTH = 4,
        SW = 5,
        WEST = 6,
        NW = 7,
        /// <summary>
        /// Values from 8 up are not horizontal, so InfoDirection turns and rotations leave them
        /// unchanged.
        /// </summary>
        Up = 8,
        Down = 9,
        None = 10,

        /// <summary>
        /// Aliases share their target's value, so switches and casts treat them as that direction.
        /// </summary>
        NONE = None,
        NorthWest = NW,
        Right = NE,
        Left = SW,
        Forward = NW,
        Back = SE,
    }
}
