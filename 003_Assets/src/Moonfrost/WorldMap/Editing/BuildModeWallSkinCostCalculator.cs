/*
 * Keeps signed counts of wall segments per wall skin for a build-mode edit and derives the
 * combined item cost from them. ChangeWallSkinQuantity adjusts one skin's count. UpdateTotalCosts
 * then works out each item's total from every skin's build cost multiplied by its count, and
 * OnCostsChanged fires. ClearCosts empties both maps without firing the event.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Items.Data;
using Moonfrost.WorldMap.Data;

namespace Moonfrost.WorldMap.Editing
{
    //=========================================================================

    public class BuildModeWallSkinCostCalculator : IBuildModeCostCalculator
    {
        private WallSkinAccessor _wallSkinAccessor;
        
        //---------------------------------------------------------------------

        public BuildModeWallSkinCostCalculator(WallSkinAccessor wallSkinAccessor)
        {
            _wallSkinAccessor = wallSkinAccessor;
        }

        //---------------------------------------------------------------------

        public event Action OnCostsChanged;
        /// <summary>
        /// A count that reaches zero removes its skin, so the map holds only skins that still add
        /// to the cost.
        /// </summary>
        private Dictionary<WallSkin, int> _wallSkinQuantity = new();
        private Dictionary<string, int> _totalCosts = new();
    
        //-------------------------------------------------------------------------

        public Dictionary<string, int> GetTotalCosts()
        {
            return _totalCosts;
        }

        //-------------------------------------------------------------------------

        public async Cysharp.Threading.Tasks.UniTask ChangeWallSkinQuantity(string wallSkinId, int quantity)
        {
            // Resolves the ID through the accessor and passes the result to the overload below,
            // which ignores null.
            WallSkin wallSkin = await _wallSkinAccessor.GetAsync(wallSkinId);
            ChangeWallSkinQuantity(wallSkin, quantity);
        }

        //-------------------------------------------------------------------------
        
        public void ChangeWallSkinQuantity(WallSkin wallSkin, int quantity)
        {
            // A null skin or a zero change returns early and leaves the totals and listeners
            // untouched.
            if (wallSkin == null || quantity == 0)
            {
                return;
            }

            if (_wallSkinQuantity.ContainsKey(wallSkin))
            {
                _wallSkinQuantity[wallSkin] += quantity;
                // Example: +4 followed by -4 on one skin removes it, and its costs drop out when
                // the totals are rebuilt.
                if (_wallSkinQuantity[wallSkin] == 0)
                {
                    _wallSkinQuantity.Remove(wallSkin);
                }
                    
            }
            else
            {
                _wallSkinQuantity.Add(wallSkin, quantity);
            }
                
            UpdateTotalCosts();
        }
        
        //-------------------------------------------------------------------------

        public void ClearCosts()
        {
            _wallSkinQuantity.Clear();
            _totalCosts.Clear();
        }
        
        //-------------------------------------------------------------------------

        private void UpdateTotalCosts()
        {
            _totalCosts.Clear();
            
            foreach (KeyValuePair<WallSkin, int> pair in _wallSkinQuantity)
            {
                WallSkin skin           = pair.Key;
                int      skinQuantity = pair.Value;

                foreach (var itemCostEntry in skin.BuildCost)
                {
                    // Negative counts give negative totals. A skin with count -2 and a cost of
                    // stone 3 adds -6 stone.
                    int itemCost = itemCostEntry.Cost * skinQuantity;
                    
                    if (_totalCosts.ContainsKey(itemCostEntry.ItemID))
                    {
                        _totalCosts[itemCostEntry.ItemID] += itemCost;
                    }
                    else
                    {
                        _totalCosts.Add(itemCostEntry.ItemID, itemCost);
                    }
                }
            }
            
            OnCostsChanged?.Invoke();
        }
    }
}
