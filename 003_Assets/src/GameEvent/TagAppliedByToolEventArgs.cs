/*
 * Event data for a tag applied by a tool. It stores the tool instance, the physical-state tag and
 * the container that received the tag, and Item reads the instance's Definition each time.
 */
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.Tags;

namespace GameEvent
{
    public class TagAppliedByToolEventArgs
    {
        public BaseItem Instance { get; }
        public ClientItemAccessor Item => Instance.Definition;
        public PhysicalStateTag Tag { get; }
        public ITagContainer Recipient { get; }

        public TagAppliedByToolEventArgs(BaseItem instance, PhysicalStateTag tag, ITagContainer recipient)
        {
            Instance = instance;
            Tag = tag;
            Recipient = recipient;
        }
    }
}
