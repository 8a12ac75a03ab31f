/*
 * Event data pairing the crafted item's accessor with the crafted quantity, both fixed at
 * construction.
 */
using Moonfrost.Items.Data;

namespace GameEvent
{
    public class ItemCraftedEventArgs
    {
        public ClientItemAccessor Item { get; }
        public int Quantity { get; }

        public ItemCraftedEventArgs(ClientItemAccessor item, int quantity)
        {
            Item = item;
            Quantity = quantity;
        }
    }
}
