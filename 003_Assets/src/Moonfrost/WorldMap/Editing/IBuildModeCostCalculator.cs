using System;
using System.Collections.Generic;

namespace Moonfrost.WorldMap.Editing
{
    /// <summary>Adds up the item costs (item id to amount) of what the player builds or paints in build mode.</summary>
    public interface IBuildModeCostCalculator
    {
        /// <summary>
        /// Listeners should read GetTotalCosts again when this fires.
        /// </summary>
        event Action OnCostsChanged;
        Dictionary<string, int> GetTotalCosts();
        void ClearCosts();
    }
}
