/*
 * Binds the definition-level collection to decorations category tags, so membership comes from one
 * provider and cannot be edited.
 */
namespace Moonfrost.Tags
{
    public class DecorationsCategoryCollection : DefinitionLevelTagCollection<DecorationsCategoryTag>
    {
        public DecorationsCategoryCollection(ITagProvider<DecorationsCategoryTag> provider) : base(provider)
        {
        }

        public DecorationsCategoryCollection(DefinitionLevelTagCollection<DecorationsCategoryTag> collection) : base(collection)
        {
        }
    }
}
