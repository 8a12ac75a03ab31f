/*
 * Tracks how many tiles of each floor skin a build-mode edit adds and turns those counts into
 * total item costs. Each quantity change updates a per-skin count, then rebuilds the map from item
 * ID to total. That rebuild uses every skin's build cost multiplied by its count and then raises
 * OnCostsChanged. The string overload first loads the skin through the accessor.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Items.Data;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;

namespace Moonfrost.WorldMap.Editing
{
    //=========================================================================

    public class BuildModeFloorSkinCostCalculator : IBuildModeCostCalculator
    {
        private FloorSkinAccessor _floorSkinAccessor;
        
        //---------------------------------------------------------------------

        public BuildModeFloorSkinCostCalculator(FloorSkinAccessor floorSkinAccessor)
        {
            _floorSkinAccessor = floorSkinAccessor;
        }

        //---------------------------------------------------------------------

        public event Action OnCostsChanged;
        /// <summary>
        /// Signed counts per floor skin. A skin whose count returns to zero is removed, so only
        /// skins with a nonzero count add to the cost.
        /// </summary>
        private Dictionary<FloorSkin, int> _floorSkinQuantity = new();
        private Dictionary<string, int> _totalCosts = new();
    
        //-------------------------------------------------------------------------

        public Dictionary<string, int> GetTotalCosts()
        {
            return _totalCosts;
        }

        //-------------------------------------------------------------------------

        public async Cysharp.Threading.Tasks.UniTask ChangeFloorSkinQuantity(string floorSkinId, int quantity)
        {
            // If the lookup yields null, the overload below ignores it.
            FloorSkin floorSkin = await _floorSkinAccessor.GetAsync(floorSkinId);
            ChangeFloorSkinQuantity(floorSkin, quantity);
        }

        //-------------------------------------------------------------------------
        
        public void ChangeFloorSkinQuantity(FloorSkin floorSkin, int quantity)
        {
            // A null skin or a zero change does nothing and raises no event.
            if (floorSkin == null || quantity == 0)
            {
                return;
            }

            if (_floorSkinQuantity.ContainsKey(floorSkin))
            {
                _floorSkinQuantity[floorSkin] += quantity;
                if (_floorSkinQuantity[floorSkin] == 0)
                {
                    _floorSkinQuantity.Remove(floorSkin);
                }
                    
            }
            else
            {
                // A first change may be negative, and it is stored as given.
                _floorSkinQuantity.Add(floorSkin, quantity);
            }
                
            UpdateTotalCosts();
        }
        
        //-------------------------------------------------------------------------

        public void ClearCosts()
        {
            _floorSkinQuantity.Clear();
            _totalCosts.Clear();
        }
        
        //-------------------------------------------------------------------------

        private void UpdateTotalCosts()
        {
            // Totals are rebuilt from scratch on every change. Example: skin A costs wood 2 and
            // stone 1 with count 3, and skin B costs wood 4 with count 1. Together they give wood
            // 10 and stone 3.
            _totalCosts.Clear();
            
            foreach (KeyValuePair<FloorSkin, int> pair in _floorSkinQuantity)
            {
                FloorSkin skin = pair.Key;
                int floorSkinQuantity = pair.Value;

                foreach (var itemCostEntry in skin.BuildCost)
                {
                    int floorSkinCost = itemCostEntry.Cost * floorSkinQuantity;
                    
                    if (_totalCosts.ContainsKey(itemCostEntry.ItemID))
                    {
                        _totalCosts[itemCostEntry.ItemID] += floorSkinCost;
                    }
                    else
                    {
                        _totalCosts.Add(itemCostEntry.ItemID, floorSkinCost);
                    }
                }
            }
            
            OnCostsChanged?.Invoke();
        }
    }
}
