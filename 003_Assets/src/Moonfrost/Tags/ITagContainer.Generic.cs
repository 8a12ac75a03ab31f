/*
 * Gives containers a typed tag collection plus default methods that take any Tag. Each method
 * returns false for a tag of the wrong type or while Tags is null.
 */
using System;

namespace Moonfrost.Tags
{
    // As a Tag Container, you can have tags attatched to you
    public interface ITagContainer<TTag, TTagCollection> : ITagContainer where TTag : Tag where TTagCollection : TagCollection<TTag>
    {
        TTagCollection Tags { get; }

        void InitialiseTags();


        bool ICompatibleWith(Tag Tag) => Tag is TTag;
        bool IAddTag(Tag Tag) => Tag is TTag && Tags != null && Tags.AddTag(Tag as TTag);
        bool IRemoveTag(Tag Tag) => Tag is TTag && Tags != null && Tags.RemoveTag(Tag as TTag);
        bool HasTag(Func<TTag, bool> condition) => Tags != null && Tags.HasTag(condition);
        bool IHasTag(Tag Tag) => Tag is TTag && Tags != null && Tags.HasTag(Tag as TTag);
    }
}
