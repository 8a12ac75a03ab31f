namespace Moonfrost
{
    /// <summary>A target that shows whether it is selected (highlighted) for targeting.</summary>
    public interface ISelectableTarget
    {
        /// <summary>
        /// Every call passes the full state, so callers restate isPermanent and isInvalid each
        /// time.
        /// </summary>
        void SetSelected(bool selected, bool isPermanent, bool isInvalid);
    }
}
