/*
 * Event data pairing the picked-up item's accessor with the quantity picked up, both fixed at
 * construction.
 */
using Moonfrost.Items.Data;

namespace GameEvent
{
    public class ItemPickedUpEventArgs
    {
        public ClientItemAccessor Item { get; }
        public int Quantity { get; }

        public ItemPickedUpEventArgs(ClientItemAccessor item, int quantity)
        {
            Item = item;
            Quantity = quantity;
        }
    }
}
