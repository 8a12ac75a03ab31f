using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Container;
using CALVAREN.Items.Data;
using CALVAREN.Serialisation;
using Newtonsoft.Json;
using UnityEngine;

namespace CALVAREN.PlayerData
{
    /// <summary>
    /// With AllowEmptySlots false the list grows and shrinks as stacks appear and empty. With it
    /// true the slot count stays fixed and items fill empty slots.
    /// </summary>
    public class Inventory : ISerializable, IInventoryProvider
    {
        private readonly List<ItemSlot> _content = new List<ItemSlot>();
        private readonly IItemAccessorLoader<ItemAccessor> _itemAccessorLoader;
        private readonly InventoryConfig _config;
        public int Size => _content.Count;
        /// <summary>
        /// Lazily yields the live list, so changing the inventory while enumerating throws.
        /// </summary>
        public IEnumerable<ItemSlot> Content
        {
            get
            {
                foreach (var slot in _content)
                {
                    yield return slot;
                }
            }
        }
      
        
        public Action<ItemAccessor, int> OnItemAddedToInventory;
        public readonly struct InventoryConfig
        {
            public readonly bool AllowEmptySlots;
            public readonly bool AllowDecorations;
            
            public InventoryConfig(bool allowEmptySlots, bool allowDecorations)
            {
                this.AllowEmptySlots = allowEmptySlots;
                this.AllowDecorations = allowDecorations;
            }
        }

        public Inventory(IItemAccessorLoader<ItemAccessor> itemAccessorLoader, InventoryConfig inventoryConfig)
        {
            _itemAccessorLoader = itemAccessorLoader;
            this._config = inventoryConfig;
            
        }

        /// <summary>
        /// Reuses existing slots by index and loads them all concurrently. The loader passed in is
        /// used here, not the one given to the constructor.
        /// </summary>
        public async UniTask RefreshData(InventoryData inventoryData, IItemAccessorLoader<ItemAccessor> itemAccessorLoader)
        {
            var itemList = inventoryData.ItemList;
            
            // Create the target content slots
            var tasksList = new List<UniTask>();
            
            for (int i = 0; i < itemList.Count; ++i)
            {
                ItemSlot slot;
                if (i >= _content.Count)
                {
                    slot = new ItemSlot();
                    _content.Add(slot);
                }
                else
                {
                    slot = _content[i];
                }

                var slotModel = inventoryData.ItemList[i];

                var deserializeTask = slot.DeserializeFromModel(slotModel, itemAccessorLoader);
                tasksList.Add(deserializeTask);
            }
            
            // Every slot finishes loading before any surplus slot is removed.
            await UniTask.WhenAll(tasksList);
            
            // Clear up all slots above the current target count
            for (int i = itemList.Count; i < _content.Count; ++i)
            {
                var slot = _content[i];
                if (slot != null)
                {
                    slot.Clear();
                    // i-- keeps the index on the slot that RemoveAt just shifted down. A null
                    // entry is left in place.
                    _content.RemoveAt(i--);
                }
            }
        }
      
       

        /// <summary>
        /// Out of range gives null rather than throwing.
        /// </summary>
        public ItemSlot GetItemSlot(int index)
        {
            if (index >= 0 && index < _content.Count)
            {
                return _content[index];
            }

            return null;
        }

        /// <summary>
        /// Out-of-range indexes are ignored; this never grows the list.
        /// </summary>
        public void SetItemSlot(int index, ItemSlot itemSlot)
        {
            if (index >= 0 && index < _content.Count)
            {
                _content[index] = itemSlot;
            }
        }

        /// <summary>
        /// Both bounds are inclusive: 2..4 returns three slots. Negative bounds return null without
        /// logging; bounds past the end log first.
        /// </summary>
        public ItemSlot[] GetItemSlotRange(int minIndex, int maxIndex)
        {
            if (minIndex < 0 || maxIndex < 0)
            {
                return null; // Invalid Indexs
            }

            if (minIndex >= _content.Count || maxIndex >= _content.Count)
            {
                Logger.LogError($"Indexes outside of range, min:{minIndex}, max:{maxIndex}");
                
                // Out of range
                return null;
            }

            var length = (maxIndex - minIndex) + 1;
            
            length = Math.Min(length, _content.Count - minIndex);
            
            return _content.GetRange(minIndex, length).ToArray();
        }

        /// <summary>
        /// Removes at most what the slot holds and returns the amount removed. An emptied slot is
        /// cleared, and taken out of the list only when empty slots are not allowed.
        /// </summary>
        public int ConsumeItem(ItemSlot itemSlot, int quantity)
        {
            List<ItemSlot> slotsToRemove = new List<ItemSlot>();
            int removedItems = Mathf.Min(itemSlot.Quantity, quantity);
            itemSlot.Quantity -= removedItems;
            if (itemSlot.Quantity <= 0)
            {
                itemSlot.Clear();
                if (!_config.AllowEmptySlots)
                {
                    slotsToRemove.Add(itemSlot);
                }
            }

            foreach (var itemSlotToRemove in slotsToRemove)
            {
                _content.Remove(itemSlotToRemove);
            }
            
            return removedItems;
        }

        public void ConsumeItem(ItemAccessor item, int quantity)
        {
            ConsumeItem(item.Id, quantity);
        }
        
        /// <summary>
        /// Takes from matching slots in list order. If the inventory holds less than asked, all of
        /// it is removed and the shortfall is not reported.
        /// </summary>
        public void ConsumeItem(string itemID, int quantity)
        {
               // Iterates a copy because ConsumeItem(slot, ...) may remove the slot from _content.
               foreach (var itemSlot in _content.ToList())
            {
                if(itemSlot.IsEmpty)
                    continue;
                if (itemSlot.Definition.Id != itemID) continue;

                int consumed = ConsumeItem(itemSlot, quantity);
                quantity -= consumed;
                if (quantity <= 0)
                    break;

            }
        }
        
        public async UniTask GenerateItem(string itemId, int quantity)
        {
            var item = await _itemAccessorLoader.GetItemAccessor(itemId);
            GenerateItem(item, quantity);
        }

        /// <summary>
        /// Tops up existing stacks of the item first, then places the rest. Example: a stack at
        /// 8/10 and quantity 5 puts 2 in the stack and 3 in a new slot.
        /// </summary>
        public void GenerateItem(ItemAccessor item, int quantity)
        {
            foreach (var itemSlot in _content)
            {
                if (itemSlot.IsEmpty)
                    continue;
                if (itemSlot.Definition.Id != item.Id) continue;
                // Clamped at zero so a negative AvailableSpace never lowers the stack.
                // OnItemAddedToInventory still fires, with 0, for full stacks.
                int generated = Math.Max( Math.Min(quantity, itemSlot.AvailableSpace), 0);
                itemSlot.Quantity += generated;
                quantity -= generated;
                OnItemAddedToInventory?.Invoke(item, generated);
                
                if (quantity <= 0)
                    return;
            }

            if (!_config.AllowEmptySlots)
            {
                while (quantity > 0)
                {
                    var newItemSlot = new ItemSlot();

                    // MaxStackSize 0 means no limit, so everything goes in one slot. Quantity 25
                    // with a limit of 10 makes slots of 10, 10 and 5.
                    int grantedQuantity = item.MaxStackSize == 0 ? quantity : Math.Min(quantity, item.MaxStackSize);
                    newItemSlot.SetItem(item, grantedQuantity);
                    // Subtracts what the slot holds after SetItem, not the amount requested.
                    quantity -= newItemSlot.Quantity;
                    _content.Add(newItemSlot);
                    OnItemAddedToInventory?.Invoke(item, newItemSlot.Quantity);
                }
            }
            else
            {
                // Fills empty slots in order. Quantity still left once no empty slot remains is
                // not stored anywhere.
                foreach (var itemSlot in _content)
                {
                    if (itemSlot.IsEmpty)
                    {
                        int grantedQuantity = item.MaxStackSize == 0 ? quantity : Math.Min(quantity, item.MaxStackSize);
                        itemSlot.Clear();
                        itemSlot.SetItem(item, grantedQuantity);
                        quantity -= grantedQuantity;
                        OnItemAddedToInventory?.Invoke(item, grantedQuantity);
                    }

                    if (quantity <= 0)
                        break;
                }
            }
        }

        public bool CheckInventoryHasItem(ItemAccessor item, int quantity)
        {
            if (item == null)
            {
                return false;
            }

            return CheckInventoryHasItem(item.Id, quantity);
        }

        /// <summary>
        /// Counts across every matching slot, so stacks of 3 and 4 satisfy 7. An amount of zero or
        /// less is always met.
        /// </summary>
        public bool CheckInventoryHasItem(string itemId, int amountRequired)
        {
            int itemCount = 0;
            foreach (var itemSlot in Content)
            {
                if (itemSlot.IsEmpty)
                    continue;
                if (itemSlot.Definition.Id != itemId)
                    continue;

                itemCount += itemSlot.Quantity;
            }

            return itemCount >= amountRequired;
        }

        /// <summary>
        /// Calculates if the inventory has enough space to hold an item, based on the type of item held
        /// </summary>
        /// <param name="item"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public bool HasSpaceForItem(ItemAccessor item, int quantity)
        {
            // Without fixed slots the list grows on demand, so there is always room.
            if (!_config.AllowEmptySlots)
            {
                return true;
            }
            
            int freeSlots = GetFreeSlotsRequiredForItem(item, quantity);

            return GetInventoryFreeSlotsCount() >= freeSlots;
        }

        /// <summary>
        /// Calculates if we have enough space to hold all of the items with vacant slots. For instance,
        /// you want to unlock a number of vacant spaces independently, so it us helpful to compute that the
        /// vacancies are adequate to hold all of those prizes.
        /// </summary>
        /// <param name="itemList"></param>
        /// <returns></returns>
        public bool HasSpaceForItems(List<(ItemAccessor item, int quantity)> itemList)
        {
            if (!_config.AllowEmptySlots)
            {
                return true;
            }
            
            // Sums what every item needs before comparing with the free slots.
            int freeSlots = 0;
            foreach (var (item, quantity) in itemList)
            {
                freeSlots += GetFreeSlotsRequiredForItem(item, quantity);
            }

            return GetInventoryFreeSlotsCount() >= freeSlots;
        }

        /// <summary>
        /// Starts from quantity, subtracts room left in matching stacks, then converts the rest to
        /// slots. Quantity 25 with a stack at 8/10 leaves 23, which needs 3 slots at a limit of 10.
        /// The result can be zero or negative when existing stacks already have the room.
        /// </summary>
        public int GetFreeSlotsRequiredForItem(ItemAccessor item, int quantity)
        {
            int emptySlotsReqForItem = quantity;

            foreach (var itemSlot in Content)
            {
                if (itemSlot.IsEmpty)
                    continue;
                if (itemSlot.Definition.Id != item.Id)
                    continue;
                emptySlotsReqForItem -= itemSlot.AvailableSpace;
            }

            int stackSlots = emptySlotsReqForItem;
            // Items that do not stack but have a size need one slot per remaining item.
            if (item.IsStackable && item.MaxStackSize != 0)
            {
                stackSlots = Mathf.CeilToInt((float) emptySlotsReqForItem / item.MaxStackSize);
            }
            else if (item.MaxStackSize == 0)
            {
                // An unlimited stack needs at most one new slot.
                stackSlots = Mathf.Min(emptySlotsReqForItem, 1);
            }

            return stackSlots;
        }

        public int GetInventoryFreeSlotsCount()
        {
            int emptySlots = 0;
            foreach (var itemSlot in Content)
            {
                if (itemSlot.IsEmpty)
                    emptySlots++;
            }

            return emptySlots;
        }

        public int GetItemQuantityInInventory(string itemId)
        {
            int count = 0;
            foreach (var itemSlot in Content)
            {
                // Slots with no definition are skipped before any Id is read.
                if (itemSlot.Definition == null)
                    continue;
                
                if (itemSlot.IsEmpty)
                    continue;
           
                if (itemSlot.Definition.Id != itemId)
                    continue;
                count += itemSlot.Quantity;
            }

            return count;
        }

        /// <summary>
        /// A partly filled slot of the same item in any inventory beats an empty slot. Inventories
        /// are searched in argument order, and null comes back when nothing fits.
        /// </summary>
        public static ItemSlot GetBestSlot(ItemAccessor item, params Inventory[] inventories)
        {
            foreach (var inventory in inventories)
            {
                foreach (var slot in inventory._content)
                {
                    if (slot.Definition == item && slot.AvailableSpace > 0)
                        return slot;
                }
            }

            foreach (var inventory in inventories)
            {
                var slot = inventory.FirstVacantSlot;
                if (slot != null)
                    return slot;
            }

            return null;
        }

        private ItemSlot FirstVacantSlot => _content.FirstOrDefault(x => x.IsEmpty);
        


        public string SerializeJSON()
        {
            return JsonConvert.SerializeObject(GetInventoryData());
        }


        /// <summary>
        /// Slot order is kept, so RefreshData puts each slot back at the same index.
        /// </summary>
        public InventoryData GetInventoryData()
        {
            var inventoryData = new InventoryData();
            for (int i = 0; i < _content.Count; ++i)
            {
                inventoryData.ItemList.Add(_content[i].GetSerializableModel());
            }
            return inventoryData;
        }
    }
}
