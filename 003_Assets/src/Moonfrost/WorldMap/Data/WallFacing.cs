namespace Moonfrost.WorldMap.Data
{
    /// <summary>Which way a wall segment runs: Left along the grid's z axis, Right along its x axis.</summary>
    public enum WallFacing
    {
        Left,
        Right,

        /// <summary>
        /// These aliases share Left's value, so EastWest, F and Left all compare equal.
        /// </summary>
        EastWest = Left,
        F = Left,
    }
}
