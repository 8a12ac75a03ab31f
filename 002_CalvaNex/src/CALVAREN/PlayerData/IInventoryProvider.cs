/*
 * Inventory operations on item and quantity pairs: adding, removing, checking what is held, and
 * checking free space for one item or for a list.
 */
using System.Collections.Generic;
using CALVAREN.Items.Data;

namespace CALVAREN.PlayerData
{
    public interface IInventoryProvider
    {
        void GenerateItem(ItemAccessor item, int quantity);
        void ConsumeItem(ItemAccessor item, int quantity);
        bool CheckInventoryHasItem(ItemAccessor item, int quantity);
        bool HasSpaceForItem(ItemAccessor item, int quantity);
        bool HasSpaceForItems(List<(ItemAccessor item, int quantity)> itemList);
    }
}
