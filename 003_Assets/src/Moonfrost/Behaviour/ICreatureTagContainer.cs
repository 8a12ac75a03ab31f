/*
 * A creature tag container made of three typed containers, for physical state, object type and
 * mental state tags. Its default untyped ITagContainer methods forward each call to the typed
 * containers in that fixed order. The || operator stops at the first container that reports true.
 */
using Moonfrost.Tags;

namespace Moonfrost.Behaviour
{
	public interface ICreatureTagContainer
		: ITagContainer,
			ITagContainer<PhysicalStateTag, PhysicalStateCollection>,
			ITagContainer<ObjectTypeTag, ObjectTypeCollection>,
			ITagContainer<MentalStateTag, TagCollection<MentalStateTag>>
	{
		bool ITagContainer.CompatibleWith(Tag tag)
		{
			return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).ICompatibleWith(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).ICompatibleWith(tag) || ((ITagContainer<MentalStateTag, TagCollection<MentalStateTag>>)this).ICompatibleWith(tag);
		}

		bool ITagContainer.AddTag(Tag tag)
		{
			// Adding stops at the first typed container that accepts the tag, so a tag is added to
			// at most one of them.
			return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IAddTag(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IAddTag(tag) || ((ITagContainer<MentalStateTag, TagCollection<MentalStateTag>>)this).IAddTag(tag);
		}

		bool ITagContainer.HasTag(Tag tag)
		{
			return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IHasTag(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IHasTag(tag) || ((ITagContainer<MentalStateTag, TagCollection<MentalStateTag>>)this).IHasTag(tag);
		}

		bool ITagContainer.RemoveTag(Tag tag)
		{
			// Removal also stops at the first success, so the later containers are not asked once
			// one of them reports a removal.
			return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IRemoveTag(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IRemoveTag(tag) || ((ITagContainer<MentalStateTag, TagCollection<MentalStateTag>>)this).IRemoveTag(tag);
		}
	}
}
