/*
 * Reports whether a crafting recipe can be cancelled, using the shared inventory check in
 * CraftCommonValidators. It returns NoSpaceInInventory when the inventory lacks room for the
 * recipe's input components, and Valid otherwise.
 */
using Moonfrost.Crafting.Data.Objects;

using CALVAREN.PlayerData;

namespace Moonfrost.Crafting.Workers.Validators
{
    public static class CraftCancelValidator
    {
        public static CraftCancelValidationState CheckCancelValid(CraftingRecipeDefinition recipeDefinition, IInventoryProvider inventory)
        {
            if (!CraftCommonValidators.CheckHasInventorySpaceForComponents(recipeDefinition.Inputs, inventory))
            {
                return CraftCancelValidationState.NoSpaceInInventory;
            }

            return CraftCancelValidationState.Valid;
        }
    }
}
