namespace CALVAREN
{
    /// <summary>
    /// Clockwise quarter turns; an unrotated item faces SW, so R90 faces NW, R180 NE and R270 SE.
    /// </summary>
    public enum EnumRotation
    {
        /// <summary>
        /// Each value is its number of quarter turns. InfoDirection doubles it to get 45-degree
        /// steps.
        /// </summary>
        R0 = 0,
        R90 = 1,
        R180 = 2,
        R270 = 3,

        None = R0,
        Angle_0 = R0,
        RotNW = R90,
        RotNE = R180,
        RotSE = R270,
        Right = R90,
        Left = R270,
    }
}
