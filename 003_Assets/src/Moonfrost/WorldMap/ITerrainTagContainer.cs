/*
 * Combines three typed tag containers under the untyped ITagContainer. Each untyped call is routed
 * through the three typed views in a fixed order: physical state, object type, then material.
 */
using Moonfrost.Tags;

namespace Moonfrost.WorldMap
{
    /// <summary>Something whose tags are those of the terrain it stands on: its physical states, object types and materials.</summary>
    public interface ITerrainTagContainer : ITagContainer,
        ITagContainer<PhysicalStateTag, PhysicalStateCollection>,
        ITagContainer<ObjectTypeTag, ObjectTypeCollection>,
        ITagContainer<MaterialTag, TagCollection<MaterialTag>>
    {
        /// <summary>
        /// Each untyped method tries the typed containers from left to right with ||, so the first
        /// one that returns true wins and the later ones are not called. For AddTag and RemoveTag,
        /// this means a tag handled by the physical state container never reaches the other two.
        /// </summary>
        bool ITagContainer.CompatibleWith(Tag tag) { return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).ICompatibleWith(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).ICompatibleWith(tag) || ((ITagContainer<MaterialTag, TagCollection<MaterialTag>>)this).ICompatibleWith(tag); }
        bool ITagContainer.AddTag(Tag tag) { return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IAddTag(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IAddTag(tag) || ((ITagContainer<MaterialTag, TagCollection<MaterialTag>>)this).IAddTag(tag); }
        bool ITagContainer.HasTag(Tag tag) { return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IHasTag(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IHasTag(tag) || ((ITagContainer<MaterialTag, TagCollection<MaterialTag>>)this).IHasTag(tag); }
        bool ITagContainer.RemoveTag(Tag tag) { return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IRemoveTag(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IRemoveTag(tag) || ((ITagContainer<MaterialTag, TagCollection<MaterialTag>>)this).IRemoveTag(tag); }
    }
}
