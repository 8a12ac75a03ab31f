namespace Moonfrost.Tags
{
    public interface ITagContainer
    {
        bool CompatibleWith(Tag tag);

        bool AddTag(Tag tag);

        bool HasTag(Tag tag);

        bool RemoveTag(Tag tag);
    }
}
