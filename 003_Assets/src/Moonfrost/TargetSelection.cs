namespace Moonfrost
{
    // Callers select any ITarget; ITarget itself has no SetSelected yet, so this forwards to ISelectableTarget.
    public static class TargetSelection
    {
        /// <summary>
        /// Does nothing for a null target or one that is not an ISelectableTarget.
        /// </summary>
        public static void SetSelected(this ITarget target, bool selected, bool isPermanent = false, bool isInvalid = false)
        {
            (target as ISelectableTarget)?.SetSelected(selected, isPermanent, isInvalid);
        }
    }
}
