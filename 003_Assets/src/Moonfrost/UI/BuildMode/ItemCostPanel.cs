/*
 * Shows a resource cost list, one row per cost entry, with the item's thumbnail, the cost and how
 * many the player holds in the tool inventory. Rows are cached and reused by index; rows not
 * needed are hidden, not destroyed.
 */
using System.Collections.Generic;
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using UnityEngine;

namespace Moonfrost.UI.BuildMode
{
    public class ItemCostPanel : MonoBehaviour
    {
        [SerializeField] private ResourceCostEntryUIComponent _entryPrefab;
        [SerializeField] private Transform _costListParent;

        private List<ResourceCostEntryUIComponent> _elementCache = new List<ResourceCostEntryUIComponent>();

        public async void Populate(IEnumerable<ItemCostEntry> entries, PlayerProfile playerProfile, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
        {
            var i = 0;

            // SetCost
            foreach (var entry in entries)
            {
                ResourceCostEntryUIComponent entryComponent;
                if (_elementCache.Count > i)
                {
                    entryComponent = _elementCache[i];
                    entryComponent.gameObject.SetActive(true);
                }
                else
                {
                    entryComponent = Instantiate(_entryPrefab, _costListParent);
                    _elementCache.Add(entryComponent);
                }

                var owned = playerProfile.ToolInventory.GetItemQuantityInInventory(entry.ItemID);
                // Each entry awaits its item data before the next row is filled, so rows appear
                // one at a time.
                var itemAccessor = await itemAccessorLoader.GetItemAccessor(entry.ItemID);
                entryComponent.SetCost(itemAccessor.Thumbnail, entry.Cost, owned);

                i++;
            }

            // Cache unused
            while (i < _elementCache.Count)
            {
                // For example, with four cached rows and two entries, rows 0 and 1 are reused and
                // rows 2 and 3 stay hidden until a longer list reactivates them.
                _elementCache[i].gameObject.SetActive(false);
                i++;
            }
        }
    }
}
