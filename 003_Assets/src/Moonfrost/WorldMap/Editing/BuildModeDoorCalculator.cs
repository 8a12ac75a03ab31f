/*
 * Works out the item cost of placing one door. SetDoorItem stores the door item, rebuilds a map
 * from item ID to total quantity out of the item's build-mode cost entries, and then raises
 * OnCostsChanged. GetTotalCosts returns that live map, and ClearCosts empties it.
 */
using System;
using System.Collections.Generic;
using Moonfrost.Items.Data;
using Moonfrost.WorldMap.Data;
using CALVAREN.Items.Data;

namespace Moonfrost.WorldMap.Editing
{
    //=========================================================================

    public class BuildModeDoorCalculator : IBuildModeCostCalculator
    {
        private ClientItemAccessor _doorItem;
        private WallSkinAccessor _wallSkinAccessor;
        
        //---------------------------------------------------------------------
        public BuildModeDoorCalculator()
        {
        }
        //---------------------------------------------------------------------

        public event Action OnCostsChanged;
        private Dictionary<string, int> _totalCosts = new();
    
        //-------------------------------------------------------------------------

        public Dictionary<string, int> GetTotalCosts()
        {
            return _totalCosts;
        }
        
        //-------------------------------------------------------------------------

        public void SetDoorItem(ClientItemAccessor doorItem)
        {
            _doorItem = doorItem;
            UpdateTotalCosts();
        }
        
        //-------------------------------------------------------------------------
        
        public void ClearCosts()
        {
            _doorItem = null;
            // Empties the totals without raising OnCostsChanged.
            _totalCosts.Clear();
        }
        
        //-------------------------------------------------------------------------

        private void UpdateTotalCosts()
        {
            _totalCosts.Clear();
            
            // Requires a door item. Entries that share an item ID are summed, so wood 3 and wood 2
            // give wood 5.
            foreach (var itemCostEntry in _doorItem.BuildModeCosts.Costs)
            {
                int itemCost = itemCostEntry.Cost;
                
                if (_totalCosts.ContainsKey(itemCostEntry.ItemID))
                {
                    _totalCosts[itemCostEntry.ItemID] += itemCost;
                }
                else
                {
                    _totalCosts.Add(itemCostEntry.ItemID, itemCost);
                }
            }
            
            // Raised only after the map is rebuilt, so listeners read complete totals.
            OnCostsChanged?.Invoke();
        }
    }
}
