/*
 * Event data for a sale. It holds the item accessor, the quantity and the price, all fixed at
 * construction.
 */
using Moonfrost.Items.Data;

namespace GameEvent
{
    public class ItemSoldEventArgs
    {
        public ClientItemAccessor Item { get; }
        public int Quantity { get; }
        public int Price { get; }

        public ItemSoldEventArgs(ClientItemAccessor item, int quantity, int price)
        {
            Item = item;
            Quantity = quantity;
            Price = price;
        }
    }
}
