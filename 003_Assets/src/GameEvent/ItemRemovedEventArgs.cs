/*
 * Event data holding the removed static item; Item reads the instance's Definition each time it is
 * asked.
 */
using Moonfrost.Items;
using Moonfrost.Items.Data;

namespace GameEvent
{
    public class ItemRemovedEventArgs
    {
        public StaticItem Instance { get; }
        public ClientItemAccessor Item => Instance.Definition;

        public ItemRemovedEventArgs(StaticItem instance)
        {
            Instance = instance;
        }
    }
}
