namespace Moonfrost.PlayerData.Goals
{
    /// <summary>Which built pieces a build goal counts; None and All both mean any.</summary>
    public enum BuildType
    {
        None,
        /// <summary>
        /// All equals None (0), so a check for None also matches All.
        /// </summary>
        All = None,
        Floor,
        Wall
    }
}
