namespace Moonfrost.Tags
{
    /// <summary>Something that carries tags of any family.</summary>
    public interface ITagContainer
    {
        /// <summary>
        /// Takes any Tag family, unlike the typed ITagContainer&lt;,&gt; used by collections.
        /// </summary>
        bool CompatibleWith(Tag tag);
        bool AddTag(Tag tag);
        bool HasTag(Tag tag);
        bool RemoveTag(Tag tag);
    }
}
