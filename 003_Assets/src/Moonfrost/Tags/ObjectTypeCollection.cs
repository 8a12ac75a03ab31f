/*
 * Object-type collection whose membership check follows the parent chain, so an object also counts
 * as every one of its ancestor types.
 */
namespace Moonfrost.Tags
{
    public class ObjectTypeCollection : DefinitionLevelTagCollection<ObjectTypeTag>
    {
        public ObjectTypeCollection(ITagProvider<ObjectTypeTag> provider) : base(provider)
        {
        }

        public ObjectTypeCollection(DefinitionLevelTagCollection<ObjectTypeTag> collection) : base(collection)
        {
        }

        public override bool HasTag(ObjectTypeTag tag)
        {
            // Walks from the provider's tag up through ParentTag until it reaches null; e.g. with
            // Chair whose parent is Furniture, asking for Furniture matches on the second step.
            for (ObjectTypeTag t = _provider.Tag; t != null; t = t.ParentTag)
                if (t == tag)
                    return true;
            return false;
        }
    }
}
