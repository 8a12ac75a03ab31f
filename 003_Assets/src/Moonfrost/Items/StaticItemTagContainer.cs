/*
 * Default interface implementations that route a static item's general tag operations through four
 * typed containers: physical state, item material, object type and decoration category.
 * Compatibility, add and remove try the typed containers in that order and stop at the first one
 * that returns true, so at most one of them handles a given tag. HasTag checks the first three the
 * same way, but answers decoration category tags from the item definition's single tag instead of
 * from the typed container.
 */
using Moonfrost.Tags;

namespace Moonfrost.Items
{
    public interface IStaticItemTagContainer : IItemTagContainer,
        ITagContainer<PhysicalStateTag, PhysicalStateCollection>,
        ITagContainer<ObjectTypeTag, ObjectTypeCollection>,
        ITagContainer<ItemMaterialTag, ItemMaterialCollection>,
        ITagContainer<DecorationsCategoryTag, DecorationsCategoryCollection>
    {
        bool ITagContainer.CompatibleWith(Tag tag)
        {
            return
                ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).ICompatibleWith(tag) ||
                ((ITagContainer<ItemMaterialTag, ItemMaterialCollection>)this).ICompatibleWith(tag) ||
                ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).ICompatibleWith(tag) ||
                ((ITagContainer<DecorationsCategoryTag, DecorationsCategoryCollection>)this).ICompatibleWith(tag);
        }

        bool ITagContainer.AddTag(Tag tag)
        {
            return
                ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IAddTag(tag) ||
                ((ITagContainer<ItemMaterialTag, ItemMaterialCollection>)this).IAddTag(tag) ||
                ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IAddTag(tag) ||
                ((ITagContainer<DecorationsCategoryTag, DecorationsCategoryCollection>)this).IAddTag(tag);
        }

        bool ITagContainer.HasTag(Tag tag)
        {
            if (((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IHasTag(tag)) return true;
            if (((ITagContainer<ItemMaterialTag, ItemMaterialCollection>)this).IHasTag(tag)) return true;
            if (((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IHasTag(tag)) return true;

            // ReferenceEquals bypasses any overloaded equality on Tag and only tests whether the
            // cast succeeded.
            var decorCategoryTag = tag as DecorationsCategoryTag;
            if (!ReferenceEquals(decorCategoryTag, null))
            {
                // This path requires the implementer to be a StaticItem whose Definition
                // implements ITagProvider<DecorationsCategoryTag>. A decoration tag matches only
                // if it is that definition's tag, and a null Definition yields false.
                return ((ITagProvider<DecorationsCategoryTag>)((StaticItem)this).Definition)?.Tag == decorCategoryTag;
            }

            // Tags that none of the checks match, and that are not decoration tags, are reported
            // as absent.
            return false;
        }

        bool ITagContainer.RemoveTag(Tag tag)
        {
            return
                ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IRemoveTag(tag) ||
                ((ITagContainer<ItemMaterialTag, ItemMaterialCollection>)this).IRemoveTag(tag) ||
                ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IRemoveTag(tag) ||
                ((ITagContainer<DecorationsCategoryTag, DecorationsCategoryCollection>)this).IRemoveTag(tag);
        }
    }
}
