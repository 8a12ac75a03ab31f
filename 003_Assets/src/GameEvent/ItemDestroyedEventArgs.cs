/*
 * Event data for a destroyed item. It stores the damage dealer and the item instance, and Item
 * reads the instance's Definition on each access.
 */
using Moonfrost;
using Moonfrost.Items;
using Moonfrost.Items.Data;

namespace GameEvent
{
    public class ItemDestroyedEventArgs
    {
        public DamageDealer DamageDealer { get; }
        public BaseItem Instance { get; }
        public ClientItemAccessor Item => Instance.Definition;

        public ItemDestroyedEventArgs(DamageDealer damageDealer, BaseItem instance)
        {
            DamageDealer = damageDealer;
            Instance = instance;
        }
    }
}
