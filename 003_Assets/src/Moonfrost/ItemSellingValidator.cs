/*
 * Static checks for a sale from one slot, run in order: enough quantity in that slot, then room
 * for the resulting currency. The first failing check decides the returned state.
 */
using CALVAREN.Items.Container;
using CALVAREN.PlayerData;
using CALVAREN.Items.Data;

namespace Moonfrost
{
    public class ItemSellingValidator
    {
        public static ItemSellValidationState CheckSellValid(ItemSlot itemSlot, int quantity, ItemAccessor sellSoftCurrency, Inventory inventory)
        {
            //checking if we have enough inputs to meet the required quantity
            if (!CheckHasRequiredInputs(itemSlot, quantity, inventory))
            {
                return ItemSellValidationState.NotEnoughQuantityToSellInInventory;
            }

            //checking if there is inventory space for sale generation
            if (!CheckHasInventorySpaceForSale(itemSlot, quantity, sellSoftCurrency, inventory))
            {
                return ItemSellValidationState.NoSpaceInInventory;
            }

            return ItemSellValidationState.Valid;
        }

        private static bool CheckHasRequiredInputs(ItemSlot itemSlot, int quantity, Inventory inventory)
        {
            // Only the given slot counts: a slot holding 5 cannot sell 6, even if other slots hold
            // the same item.
            return itemSlot.Quantity >= quantity;
        }

        private static bool CheckHasInventorySpaceForSale(ItemSlot itemSlot, int quantity, ItemAccessor sellSoftCurrency, Inventory inventory)
        {
            // Same price calculation as the sale: value 10 and quantity 3 need room for 30
            // currency.
            int newCurrencyQuantity = (int)itemSlot.Definition.ItemSellValue * quantity;
            int inventorySlotsRequired = inventory.GetFreeSlotsRequiredForItem(sellSoftCurrency, newCurrencyQuantity);
            int freeSlots = inventory.GetInventoryFreeSlotsCount();
            // Equal counts pass, e.g. needing 1 slot with 1 free.
            return inventorySlotsRequired <= freeSlots;
        }
    }
}
