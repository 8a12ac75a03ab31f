namespace Moonfrost.Data
{
    /// <summary>Something found by its id (static data entries, tags, saved entities).</summary>
    public interface IIdentifiable<T>
    {
        /// <summary>
        /// CachedDataLoader keys its cache by this, so it must stay stable.
        /// </summary>
        T Id { get; }
    }
}
