namespace Moonfrost
{
    /// <summary>Static data with a position in its listing.</summary>
    public interface IOrderable
    {
        /// <summary>
        /// Listings sort ascending, so lower values come first; AddItemDebuggingPage sorts its
        /// items this way.
        /// </summary>
        int OrderIndex { get; }
    }
}
