/*
 * Sells a quantity from one inventory slot in exchange for a soft-currency item. TryProcess runs
 * validation first and returns any failure unchanged. Only on success does it consume the items,
 * generate currency into the same inventory and publish an item-sold event. The constructor
 * captures all inputs, so one instance describes one sale.
 */
using CALVAREN.Items.Container;
using Moonfrost.Items.Data;
using CALVAREN.PlayerData;
using CALVAREN.Items.Data;

namespace Moonfrost
{
    public class ItemSellingProcessor {
        public ItemSellingProcessor(Inventory inventory, ItemSlot itemSlot, int quantity, ItemAccessor softCurrencyItem)
        {
            _inventory = inventory;
            _itemSlot = itemSlot;
            _quantity = quantity;
            _softCurrencyItem = softCurrencyItem;
        }

        public SellResult TryProcess()
        {
            var sellValidOutcome = ValidateItemSelling(_itemSlot, _quantity);
            // Either check alone blocks the sale; ValidateItemSelling returns only failures or the
            // valid result.
            if (sellValidOutcome.Result == SellResult.SellResultEnum.Failure || sellValidOutcome.ValidationState != ItemSellValidationState.Valid)
            {
                return sellValidOutcome;
            }
            ProcessSell(_inventory, _quantity, _itemSlot);
            return SellResult.ValidResult;
        }

        private void ProcessSell(Inventory inventory, int quantity, ItemSlot itemSlot)
        {
            // The slot's definition is read as a ClientItemAccessor for both the price and the
            // event.
            ClientItemAccessor clientItemAccessor = itemSlot.Definition as ClientItemAccessor;

            // Price per unit times quantity: a sell value of 4 and quantity 3 give 12 currency.
            int totalSellValue = (int)clientItemAccessor.ItemSellValue * quantity;

            //remove item in inventory
            inventory.ConsumeItem(itemSlot, quantity);

            //give player sell currency
            inventory.GenerateItem(_softCurrencyItem, totalSellValue);

            // Published only after both inventory changes.
            HandleAnalytics(clientItemAccessor, quantity, totalSellValue);
        }

        private void HandleAnalytics(ClientItemAccessor itemDefinition, int quantity, int totalSellValue)
        {
            Services.ServiceLocator.Active.Get<EventBus>().Publish(new GameEvent.ItemSoldEventArgs(itemDefinition, quantity, totalSellValue));
        }

        private SellResult ValidateItemSelling(ItemSlot itemSlot, int quantity)
        {
            // Checked here because CheckSellValid reads the slot's quantity and definition
            // directly.
            if (itemSlot == null || itemSlot.IsEmpty)
            {
                return new SellResult(SellResult.SellResultEnum.Failure, ItemSellValidationState.Invalid, "Item slot is empty");
            }

            // A non-positive price rejects the sale before the quantity and space checks.
            if (itemSlot.Definition.ItemSellValue <= 0)
            {
                return new SellResult(SellResult.SellResultEnum.Failure, ItemSellValidationState.Invalid, "Item definition sell value is 0 or less");
            }

            ItemSellValidationState sellValidationState = ItemSellingValidator.CheckSellValid(itemSlot, quantity, _softCurrencyItem, _inventory);
            switch (sellValidationState)
            {
                // Fail cases
                case ItemSellValidationState.NotEnoughQuantityToSellInInventory:
                    return new SellResult(SellResult.SellResultEnum.Failure, sellValidationState, "Not enough quantity in inventory");
                case ItemSellValidationState.NoSpaceInInventory:
                    return new SellResult(SellResult.SellResultEnum.Failure, sellValidationState, "Not enough space in inventory");
                // Valid, and any other state not listed above, counts as success.
                default:
                    return SellResult.ValidResult;
            }
        }

        private Inventory _inventory;
        private ItemSlot _itemSlot;
        private int _quantity;
        private ItemAccessor _softCurrencyItem;
    }
}
