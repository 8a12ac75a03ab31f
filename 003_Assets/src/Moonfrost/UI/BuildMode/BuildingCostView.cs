/*
 * SetCost stores a calculator and refreshes. RefreshCosts keeps the nonzero totals and awaits each
 * thumbnail lookup in turn. It then fills pooled entry views with the thumbnail, the cost and the
 * amount owned in the tool inventory. Each refresh takes a new version number, and after its
 * awaits it drops its results if a newer refresh has started or the view was destroyed. Entries
 * are reused and surplus ones are hidden, not destroyed.
 */
using System.Collections.Generic;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.WorldMap.Editing;
using UnityEngine;

namespace Moonfrost.UI.BuildMode
{
    /// <summary>Lists the total cost of a build-mode cost calculator against the player's tool inventory.</summary>
    public class BuildingCostView : MonoBehaviour
    {
        [SerializeField] private ResourceCostEntryUIComponent _entryPrefab;
        [SerializeField] private Transform _costListParent;

        private readonly List<ResourceCostEntryUIComponent> _entries = new List<ResourceCostEntryUIComponent>();
        private IBuildModeCostCalculator _costCalculator;
        /// <summary>
        /// Incremented per refresh; only the latest refresh may write to the entries.
        /// </summary>
        private int _refreshVersion;

        public void SetCost(IBuildModeCostCalculator costCalculator)
        {
            _costCalculator = costCalculator;
            RefreshCosts();
        }

        public async void RefreshCosts()
        {
            int version = ++_refreshVersion;
            var costs = new List<KeyValuePair<string, int>>();
            if (_costCalculator != null)
            {
                foreach (var pair in _costCalculator.GetTotalCosts())
                {
                    // Zero totals are left out; negative totals are kept.
                    if (pair.Value != 0)
                    {
                        costs.Add(pair);
                    }
                }
            }

            // With no active locator both are null: thumbnails stay null and owned amounts become
            // 0.
            var playerProfile = ServiceLocator.Active?.Get<PlayerProfile>();
            var itemDataService = ServiceLocator.Active?.Get<ItemDataService>();
            var thumbnails = new Sprite[costs.Count];
            for (int i = 0; i < costs.Count; i++)
            {
                if (itemDataService != null)
                {
                    // Awaited one key at a time, so other refreshes can start in between.
                    var accessor = await itemDataService.GetItemAccessor(costs[i].Key);
                    thumbnails[i] = accessor?.Thumbnail;
                }
            }

            // If refresh 1 is still awaiting when refresh 2 starts, the counter becomes 2, and
            // refresh 1 stops here. A destroyed view also compares equal to null under Unity's
            // object check.
            if (version != _refreshVersion || this == null)
            {
                return;
            }

            for (int i = 0; i < costs.Count; i++)
            {
                if (_entries.Count <= i)
                {
                    // Falls back to this view's own transform when no list parent is set.
                    _entries.Add(Instantiate(_entryPrefab, _costListParent != null ? _costListParent : transform));
                }

                int owned = playerProfile?.ToolInventory.GetItemQuantityInInventory(costs[i].Key) ?? 0;
                _entries[i].gameObject.SetActive(true);
                _entries[i].SetCost(thumbnails[i], costs[i].Value, owned);
            }

            // With 5 entries and 3 costs, entries 3 and 4 are hidden.
            for (int i = costs.Count; i < _entries.Count; i++)
            {
                _entries[i].gameObject.SetActive(false);
            }
        }
    }
}
