/*
 * Event data for an item use. It stores the instance and the boolean result of the use, and Item
 * reads the instance's Definition on demand.
 */
using Moonfrost.Items;
using Moonfrost.Items.Data;

namespace GameEvent
{
    public class ItemUsedEventArgs
    {
        public BaseItem Instance { get; }
        public ClientItemAccessor Item => Instance.Definition;
        public bool Result { get; }

        public ItemUsedEventArgs(BaseItem instance, bool result)
        {
            Instance = instance;
            Result = result;
        }
    }
}
