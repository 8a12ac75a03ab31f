/*
 * Turns recipe components into (item accessor, quantity) pairs and asks the inventory, through
 * HasSpaceForItems, whether all of them fit together. Components that name the same item stay as
 * separate pairs; nothing is merged here.
 */
using Moonfrost.Crafting.Data.Objects;

using CALVAREN.PlayerData;
using System.Collections.Generic;
using CALVAREN.Items.Data;

namespace Moonfrost.Crafting.Workers.Validators
{
    public static class CraftCommonValidators
    {
        public static bool CheckHasInventorySpaceForComponents(CraftingRecipeComponent[] components, IInventoryProvider inventory)
        {
            List<(ItemAccessor, int)> itemComponents = new List<(ItemAccessor, int)>();

            foreach (CraftingRecipeComponent component in components)
            {
                itemComponents.Add((component.ItemAccessor, component.Quantity));
            }

            return inventory.HasSpaceForItems(itemComponents);
        }
    }
}
