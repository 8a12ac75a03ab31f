namespace Moonfrost
{
    /// <summary>Whether a creature's call-to-action bubble offers an interaction.</summary>
    public enum CTAState
    {
        /// <summary>
        /// Only Available shows a bubble. The unavailable bubble stays hidden in both states.
        /// </summary>
        Available,
        Unavailable
    }
}
