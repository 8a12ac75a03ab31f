using System.Collections.Generic;
using CALVAREN.Items.Data;
using CALVAREN.PlayerData;

namespace Moonfrost.PlayerData
{
    /// <summary>
    /// Inventory that automatically routes it's actions to tool or build inventories.
    /// </summary>
    public class AutoInventory : IInventoryProvider
    {
        /// <summary>
        /// Inventory for tools.
        /// </summary>
        private Inventory _toolInventory;

        /// <summary>
        /// Inventory for building things.
        /// </summary>
        private Inventory _buildInventory;

        /// <summary>
        /// Create an inventory routing to the given tool and build inventories.
        /// </summary>
        public AutoInventory(Inventory toolInventory, Inventory buildInventory)
        {
            _toolInventory = toolInventory;
            _buildInventory = buildInventory;
        }

        /// <summary>
        /// Get the inventory that the item belongs to.
        /// </summary>
        private Inventory GetInventoryForItem(ItemAccessor itemAccessor)
        {
            // A null item goes to the tool inventory, so the build inventory never receives a null
            // item.
            if(itemAccessor == null) return _toolInventory;
            // Any item with a BaseDecoration belongs to the build inventory; every other item goes
            // to the tool inventory.
            if(itemAccessor.BaseDecoration != null) return _buildInventory;
            return _toolInventory;
        }

        /// <summary>
        /// Save item in the inventory.
        /// </summary>
        public void GenerateItem(ItemAccessor item, int quantity)
        {
            GetInventoryForItem(item).GenerateItem(item, quantity);
        }

        /// <summary>
        /// Get the number of free slots required to store given item and quatity.
        /// </summary>
        public int GetFreeSlotsRequiredForItem(ItemAccessor item, int quantity)
        {
            return GetInventoryForItem(item).GetFreeSlotsRequiredForItem(item, quantity);
        }

        /// <summary>
        /// Get the number of free slots in inventory.
        /// </summary>
        public int GetInventoryFreeSlotsCount(ItemAccessor item)
        {
            // The item only chooses the inventory. The count covers that one inventory, not both
            // added together.
            return GetInventoryForItem(item).GetInventoryFreeSlotsCount();
        }

        /// <summary>
        /// Check if the inventory has space for the given item and quantity of it.
        /// </summary>
        public bool HasSpaceForItem(ItemAccessor item, int quantity)
        {
            return GetInventoryForItem(item).HasSpaceForItem(item, quantity);
        }

        /// <summary>
        /// Check if the inventory has space for the given list of items.
        /// </summary>
        public bool HasSpaceForItems(List<(ItemAccessor, int)> itemList)
        {
            var toolItems = new List<(ItemAccessor, int)>();
            var buildItems = new List<(ItemAccessor, int)>();

            foreach (var itemTuple in itemList)
            {
                var item = itemTuple.Item1;
                var quantity = itemTuple.Item2;

                // This is a reference comparison. If both fields hold the same Inventory, every
                // item goes into toolItems.
                if (GetInventoryForItem(item) == _toolInventory)
                {
                    toolItems.Add((item, quantity));
                }
                else
                {
                    buildItems.Add((item, quantity));
                }
            }


            // Each list is checked only against its own inventory, so tool items cannot use free
            // build slots. Both checks must pass, and an empty list is still passed on.
            return _buildInventory.HasSpaceForItems(buildItems)
                && _toolInventory.HasSpaceForItems(toolItems);
        }

        /// <summary>
        /// Check if the inventory has require quantity of the item.
        /// </summary>
        public bool CheckInventoryHasItem(ItemAccessor item, int quantity)
        {
            return GetInventoryForItem(item).CheckInventoryHasItem(item, quantity);
        }

        /// <summary>
        /// Consume given prooduct quantity from the inventory
        /// </summary>
        public void ConsumeItem(ItemAccessor item, int quantity)
        {
            GetInventoryForItem(item).ConsumeItem(item, quantity);
        }
    }
}
