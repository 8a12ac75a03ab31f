/*
 * Provides a debug sheet page that lists every item from ItemDataService as a button and grants a
 * stack of the pressed item to the player's inventory. Items are fetched once and kept sorted by
 * OrderIndex. A search field rebuilds the buttons: it removes the old ones by their recorded IDs
 * and then draws a filtered list. Pressing a button adds the item and pops the page.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using CALVAREN.Items.Data;
using System.Collections.Generic;
using UnityDebugSheet.Runtime.Core.Scripts;

namespace Moonfrost.Debugging.Items
{
    public class AddItemDebuggingPage : UnityDebugSheet.Runtime.Core.Scripts.DefaultDebugPageBase
    {
        public override async System.Threading.Tasks.Task Initialize()
        {
            // The fetch happens only while the cached list is empty, so reopening the page reuses
            // the earlier result; an empty result is fetched again next time.
            if (_allItems.Count == 0)
            {
                await FetchAllItems();
            }

            DrawSearchBar();
            DrawItemButtons();
        }

        private async UniTask FetchAllItems()
        {
            _allItems.Clear();
            var allItems = await ServiceLocator.Active.Get<ItemDataService>().GetAllItems();
            _allItems.AddRange(allItems);
            // Sorting by OrderIndex fixes the button order, which is also the number shown at the
            // start of each label.
            _allItems.Sort((left, right) => left.OrderIndex.CompareTo(right.OrderIndex));
        }

        private void DrawSearchBar()
        {
            AddSearchField("Item name", null, OnSearchChanged);
        }

        private void OnSearchChanged(string searchText)
        {
            _searchText = searchText;
            // The old buttons must be removed before drawing; otherwise each search would append a
            // second set below the first.
            RemoveItemButtons();
            DrawItemButtons();
        }

        private void DrawItemButtons()
        {
            // Both sides are lowercased, so "sword" matches "Iron Sword"; an empty search shows
            // every item.
            var lowerSearchText = _searchText.ToLower();

            // The foreach casts each element to ClientItemAccessor, so any other element type
            // throws InvalidCastException here.
            foreach (ClientItemAccessor item in _allItems)
            {
                // Casting to object makes this a plain reference check that skips any overloaded
                // equality operator.
                if ((object)item == null)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(lowerSearchText) && !item.Name.ToLower().Contains(lowerSearchText))
                {
                    continue;
                }

                var label = $"{item.OrderIndex} - {item.Name}";
                var handler = CreateOnButtonPressedCallback(item);
                var buttonId = AddButton(label, onButtonClick: handler);
                // The returned IDs are kept so that RemoveItemButtons can delete exactly these
                // buttons later.
                _itemButtonIds.Add(buttonId);
            }
        }

        private void RemoveItemButtons()
        {
            foreach (var buttonId in _itemButtonIds)
            {
                RemoveItem(buttonId);
            }

            _itemButtonIds.Clear();
        }

        private System.Action CreateOnButtonPressedCallback(ItemAccessor item)
        {
            return () =>
            {
                AddItem(item);
            };
        }

        private void AddItem(ItemAccessor item)
        {
            var profile = ServiceLocator.Active.Get<PlayerProfile>();
            CALVAREN.PlayerData.IInventoryProvider inventory = profile.AutoInventory;
            // A MaxStackSize of 0 is treated as 99, so such an item is granted as a stack of 99;
            // otherwise one full stack is granted.
            int stackSize = (item.MaxStackSize == 0) ? 99 : item.MaxStackSize;

            inventory.GenerateItem(item, stackSize);

            var debugSheet = DebugSheet.Of(transform, true);
            debugSheet.PopPage(animated: true, popCount: 1);
        }

        protected override string Title => "Add Item";

        private List<ItemAccessor> _allItems = new List<ItemAccessor>();
        private List<int> _itemButtonIds = new List<int>();
        private string _searchText = string.Empty;
    }
}
