/*
 * Exposes a single tag of the given tag type.
 */
namespace Moonfrost.Tags
{
    public interface ITagProvider<TTag> where TTag : Tag
    {
        TTag Tag { get; }
    }
}
