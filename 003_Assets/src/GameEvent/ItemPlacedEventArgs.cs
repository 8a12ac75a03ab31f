/*
 * Event data holding the placed static item; Item reads the instance's Definition each time it is
 * asked.
 */
using Moonfrost.Items;
using Moonfrost.Items.Data;

namespace GameEvent
{
    public class ItemPlacedEventArgs
    {
        public StaticItem Instance { get; }
        public ClientItemAccessor Item => Instance.Definition;

        public ItemPlacedEventArgs(StaticItem instance)
        {
            Instance = instance;
        }
    }
}
