/*
 * Initialize reads the active PlayerProfile and creates one slot view for each tool inventory
 * slot. It then subscribes to the gear panel and to every sellbox, and starts loading the soft
 * currency item without waiting for it. Slot presses update the selection and the info panel, and
 * gear presses move worn items into the tool inventory. Sellbox presses run an
 * ItemSellingProcessor on the selected slot and show its message.
 */
using CALVAREN.Items.Container;
using CALVAREN.Items.Data;
using Cysharp.Threading.Tasks;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.UI.Screens.Inventory.Components;
using TMPro;
using UnityEngine;

namespace Moonfrost.UI.Screens.Inventory
{
    /// <summary>The player's inventory screen: the tool inventory's slots, the gear panel, the selected item's info and the sellboxes.</summary>
    public class InventoryScreenView : UIScreenView
    {
        [SerializeField]
        private InventorySlotView _slotPrefab;
        [SerializeField]
        private Transform _slotContainer;
        [SerializeField]
        private InventoryGearPanel _gearPanel;
        [SerializeField]
        private UIInventoryItemInfoPanel _itemInfoPanel;
        [SerializeField]
        private UISellbox[] _sellboxes;
        [SerializeField]
        private TextMeshProUGUI _messageText;

        private PlayerProfile _profile;
        /// <summary>
        /// Stays null until LoadSoftCurrency completes, so a sale made before that hands null to
        /// the processor.
        /// </summary>
        private ItemAccessor _softCurrency;
        /// <summary>
        /// Null until the first slot press, so Sell must handle having nothing selected.
        /// </summary>
        private InventorySlotView _selected;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            _profile = ServiceLocator.Active.Get<PlayerProfile>();

            int index = 0;
            foreach (ItemSlot slot in _profile.ToolInventory.Content)
            {
                InventorySlotView slotView = Instantiate(_slotPrefab, _slotContainer);
                slotView.name = "Slot" + (index + 1);
                // index++ gives each view its zero-based position, while the name uses index + 1;
                // for example, the third slot is named Slot3 and gets index 2.
                slotView.SetItem(slot, index++);
                slotView.OnActivated += OnInventorySlotActivated;
            }

            _gearPanel.OnSlotViewActivated += OnGearSlotActivated;
            _gearPanel.UpdateGear(_profile.Equipment);
            foreach (UISellbox sellbox in _sellboxes)
            {
                sellbox.OnSellboxPressed += Sell;
            }

            _itemInfoPanel.RefreshData(null);
            // Fire-and-forget, so Initialize returns before the currency item is known.
            LoadSoftCurrency().Forget();
        }

        private async UniTaskVoid LoadSoftCurrency()
        {
            _softCurrency = await ServiceLocator.Active.Get<ItemDataService>().GetSoftCurrencyItem();
        }

        public override bool OnBackPressed()
        {
            Close();
            return true;
        }

        private void OnInventorySlotActivated(InventorySlotView slotView)
        {
            // A second press on the selected head gear puts it on, swapping it with what was worn.
            if (_selected == slotView && slotView.CurrentItem.Definition is ClientItemAccessor { Equipment: { Slot: SlotType.Head } })
            {
                Swap(slotView.CurrentItem, _profile.Equipment.Head);
            }

            // Runs on every press, including right after a swap, so the panel shows whatever item
            // this slot now holds.
            _selected = slotView;
            _messageText.text = string.Empty;
            _itemInfoPanel.RefreshData(slotView.CurrentItem);
        }

        private void OnGearSlotActivated(InventorySlotView slotView)
        {
            // Pressing worn gear takes it off into the tool inventory.
            ItemSlot gear = slotView.CurrentItem;
            // The item is generated into the inventory and the gear slot is cleared only if there
            // is room for its full quantity; otherwise the gear stays worn.
            if (!gear.IsEmpty && _profile.ToolInventory.HasSpaceForItem(gear.Definition, gear.Quantity))
            {
                _profile.ToolInventory.GenerateItem(gear.Definition, gear.Quantity);
                gear.Clear();
            }
        }

        /// <summary>
        /// Reads second's item before overwriting it. If second was empty (null definition or
        /// quantity of 0 or less), first is cleared instead of being given an empty item. Example:
        /// first holds 1 hat and second is empty, so second gets the hat and first is cleared.
        /// </summary>
        private static void Swap(ItemSlot first, ItemSlot second)
        {
            ItemAccessor secondItem = second.Definition;
            int secondQuantity = second.Quantity;
            second.SetItem(first.Definition, first.Quantity);
            if (secondItem == null || secondQuantity <= 0)
            {
                first.Clear();
            }
            else
            {
                first.SetItem(secondItem, secondQuantity);
            }
        }

        private void Sell(UISellbox sellbox)
        {
            ItemSlot slot = _selected?.CurrentItem;
            // A stack sellbox sells the selected slot's whole quantity; any other case uses 1.
            // Example: the slot holds 5, so a stack sellbox sells 5 and a single sellbox sells 1.
            int quantity = (sellbox.SellStack && slot != null) ? slot.Quantity : 1;
            SellResult result = new ItemSellingProcessor(_profile.ToolInventory, slot, quantity, _softCurrency).TryProcess();
            _messageText.text = result.Message;
            // Refreshes with the same slot so the panel reflects what is left after the sale.
            _itemInfoPanel.RefreshData(slot);
        }
    }
}
