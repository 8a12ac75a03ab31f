namespace Moonfrost.Items
{
    /// <summary>A target that hands an item use on to another target.</summary>
    public interface IAlternateTargetProvider
    {
        /// <summary>
        /// Plant returns its container here, so a use aimed at a plant reaches the tile it stands
        /// on.
        /// </summary>
        ITarget GetAlternateTarget();
    }
}
