/*
 * Checks, takes and refunds build-mode item costs against a player inventory, where a cost is a
 * map from item ID to quantity. ValidateBuildCost does the check, ConsumeCost removes items
 * without checking, and GenerateRefund gives items back from cost entries multiplied by a count.
 */
using System.Collections.Generic;
using CALVAREN.Items.Data;
using CALVAREN.PlayerData;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeCostValidator
    {
        public enum ValidationState
        {
            Valid,
            InsufficientResources,
        }

        //---------------------------------------------------------------------

        // Refunds items
        public static async Cysharp.Threading.Tasks.UniTask GenerateRefund(ItemCostEntry[] costEntries,int count, Inventory playerInventory)
        {
            if (costEntries == null)
            {
                return;
            }

            foreach (var itemCostEntry in costEntries)
            {
                // Each entry is refunded count times; for example, count 3 and cost 2 give back 6
                // of that item. Items are generated one entry at a time, each awaited before the
                // next.
                int generateCount = count * itemCostEntry.Cost;
                if (generateCount != 0)
                {
                    await playerInventory.GenerateItem(itemCostEntry.ItemID, generateCount);
                }
            }
        }
        public static void ConsumeCost(Dictionary<string, int> costEntries, Inventory playerInventory)
        {
            if (costEntries == null)
            {
                return;
            }
            
            foreach (KeyValuePair<string, int> pair in costEntries)
            {
                string itemID   = pair.Key;
                int itemQuantity = pair.Value;

                // Zero quantities are skipped. Stock is not checked here, so callers validate
                // first.
                if (itemQuantity != 0)
                {
                    playerInventory.ConsumeItem(itemID, itemQuantity);
                }
            }
        }

        public static ValidationState ValidateBuildCost(Dictionary<string, int> costEntries, Inventory playerInventory)
        {
            if (!InventoryHasCost(costEntries, playerInventory))
            {
                return ValidationState.InsufficientResources;
            }

            return ValidationState.Valid;
        }
        
        private static bool InventoryHasCost(Dictionary<string, int> costEntries,  Inventory playerInventory)
        {
            // No cost map means there is nothing to pay, so the build counts as affordable.
            if (costEntries == null)
            {
                return true;
            }

            foreach (KeyValuePair<string, int> pair in costEntries)
            {
                string itemID    = pair.Key;
                int    itemQuantity = pair.Value;
                
                // A zero quantity needs no stock. The first item the inventory cannot cover ends
                // the check with false.
                if (itemQuantity != 0 && playerInventory.CheckInventoryHasItem(itemID, itemQuantity) == false)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
