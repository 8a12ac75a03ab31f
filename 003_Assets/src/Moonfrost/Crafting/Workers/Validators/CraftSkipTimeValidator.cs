/*
 * Decides whether time can be skipped on a craft. It returns CraftingAlreadyComplete when the
 * claim validator finds no time left, which includes a null progress or game time, and Valid
 * otherwise.
 */
using Moonfrost.Crafting.Data.Objects;

namespace Moonfrost.Crafting.Workers.Validators
{
    public enum CraftSkipTimeValidationState
    {
        Valid,
        CraftingAlreadyComplete,
        Invalid
    }

    public static class CraftSkipTimeValidator
    {
        public static CraftSkipTimeValidationState CheckSkipTimeValid(CraftingRecipeProgress craftingProgress, IGameTime gameTime)
        {
            if (CraftClaimValidator.CheckCraftComplete(craftingProgress, gameTime))
            {
                return CraftSkipTimeValidationState.CraftingAlreadyComplete;
            }
            return CraftSkipTimeValidationState.Valid;
        }
    }
}
