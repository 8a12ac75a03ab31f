/*
 * Puts three typed tag containers (physical state, object type and item material) behind the
 * untyped ITagContainer. Default implementations of its members try each typed container in turn.
 */
using Moonfrost.Tags;

namespace Moonfrost
{
    public interface IItemTagContainer : ITagContainer,
    ITagContainer<PhysicalStateTag, PhysicalStateCollection>,
    ITagContainer<ObjectTypeTag, ObjectTypeCollection>,
    ITagContainer<ItemMaterialTag, ItemMaterialCollection>
    {
        /// <summary>
        /// Each method tries physical state, then material, then object type, and || stops at the
        /// first true result. So AddTag and RemoveTag act on at most one typed container, and
        /// HasTag is true if any of them holds the tag.
        /// </summary>
        bool ITagContainer.CompatibleWith(Tag tag) { return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).ICompatibleWith(tag) || ((ITagContainer<ItemMaterialTag, ItemMaterialCollection>)this).ICompatibleWith(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).ICompatibleWith(tag); }
        bool ITagContainer.AddTag(Tag tag) { return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IAddTag(tag) || ((ITagContainer<ItemMaterialTag, ItemMaterialCollection>)this).IAddTag(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IAddTag(tag); }
        bool ITagContainer.HasTag(Tag tag) { return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IHasTag(tag) || ((ITagContainer<ItemMaterialTag, ItemMaterialCollection>)this).IHasTag(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IHasTag(tag); }
        bool ITagContainer.RemoveTag(Tag tag) { return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IRemoveTag(tag) || ((ITagContainer<ItemMaterialTag, ItemMaterialCollection>)this).IRemoveTag(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IRemoveTag(tag); }
    }

}
