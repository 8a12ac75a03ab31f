/*
 * Decides whether a crafting recipe may start and returns the first failing reason as a
 * CraftStartValidationState. Both public checks share the same private steps: the recipe must be
 * unlocked, then each input must be in the inventory, then the outputs must fit.
 * CheckRecipeRequirements also refuses while the crafter's progress at the site is non-empty.
 * CheckRecipeSortingRequirements skips that step and takes no progress at all.
 */
using CALVAREN.PlayerData;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.PlayerData;

namespace Moonfrost.Crafting.Workers.Validators
{
    public static class CraftStartValidator
    {
        /// <summary>
        /// The order of checks sets the result: a locked recipe reports UnlockingConditionUnmet
        /// even when the site is busy and inputs are missing. A null progress counts as a free
        /// site.
        /// </summary>
        public static CraftStartValidationState CheckRecipeRequirements(
            CraftingRecipeDefinition recipeDefinition,
            CraftingProgress craftingProgress,
            IInventoryProvider inventory,
            UnlockingData unlocks)
        {
            if (!CheckUnlocked(recipeDefinition, unlocks))
            {
                return CraftStartValidationState.UnlockingConditionUnmet;
            }

            // One recipe at a time per crafter and site: an unclaimed one keeps the site busy.
            if (craftingProgress != null && !craftingProgress.IsEmpty())
            {
                return CraftStartValidationState.CraftingSiteBusy;
            }

            return CheckInventoryRequirements(recipeDefinition, inventory);
        }

        public static CraftStartValidationState CheckRecipeSortingRequirements(
            CraftingRecipeDefinition recipeDefinition,
            IInventoryProvider inventory,
            UnlockingData unlocks)
        {
            if (!CheckUnlocked(recipeDefinition, unlocks))
            {
                return CraftStartValidationState.UnlockingConditionUnmet;
            }

            return CheckInventoryRequirements(recipeDefinition, inventory);
        }

        /// <summary>
        /// False when unlocks or its Recipes collection is null, so missing unlock data leaves
        /// every recipe locked.
        /// </summary>
        private static bool CheckUnlocked(CraftingRecipeDefinition recipeDefinition, UnlockingData unlocks)
        {
            return unlocks?.Recipes != null && unlocks.Recipes.Contains(recipeDefinition.Id);
        }

        private static CraftStartValidationState CheckInventoryRequirements(CraftingRecipeDefinition recipeDefinition, IInventoryProvider inventory)
        {
            // A null Inputs list skips the input check, and null Outputs skip the space check, so
            // a recipe with neither comes back Valid.
            if (recipeDefinition.Inputs != null)
            {
                foreach (CraftingRecipeComponent input in recipeDefinition.Inputs)
                {
                    // Each input is checked alone against the inventory, and the first one that
                    // falls short returns InsuficientInput.
                    if (!inventory.CheckInventoryHasItem(input.ItemAccessor, input.Quantity))
                    {
                        return CraftStartValidationState.InsuficientInput;
                    }
                }
            }

            if (recipeDefinition.Outputs != null && !CraftCommonValidators.CheckHasInventorySpaceForComponents(recipeDefinition.Outputs, inventory))
            {
                return CraftStartValidationState.NoSpaceInInventory;
            }

            return CraftStartValidationState.Valid;
        }
    }
}
