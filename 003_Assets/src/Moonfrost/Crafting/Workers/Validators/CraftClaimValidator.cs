/*
 * Decides whether a craft can be claimed and how much game or real time it still needs.
 * CheckReadyToClaim checks for room for the outputs before it checks completion, so a full
 * inventory reports NoSpaceInInventory even when the craft is unfinished. The completion check and
 * both time-left queries share one game-time calculation.
 */
using Moonfrost.Crafting.Data.Objects;

using CALVAREN.PlayerData;

using UnityEngine;

namespace Moonfrost.Crafting.Workers.Validators
{
    public static class CraftClaimValidator
    {
        public static CraftClaimValidationState CheckReadyToClaim(
            CraftingRecipeDefinition recipeDefinition,
            IInventoryProvider inventory,
            CraftingRecipeProgress craftingProgress,
            IGameTime gameTime)
        {
            if (!CraftCommonValidators.CheckHasInventorySpaceForComponents(recipeDefinition.Outputs, inventory))
            {
                return CraftClaimValidationState.NoSpaceInInventory;
            }

            if (!CheckCraftComplete(craftingProgress, gameTime))
            {
                return CraftClaimValidationState.NotCompleteYet;
            }

            return CraftClaimValidationState.Valid;
        }

        public static bool CheckCraftComplete(CraftingRecipeProgress recipeProgress, IGameTime gameTime)
        {
            return GetCraftingGameTimeLeft(recipeProgress, gameTime) <= 0;
        }

        /// <summary>
        /// Gets game seconds left by scaling the duration by RTToGT, rounding up and subtracting
        /// the seconds elapsed since StartTime, with a floor of 0. Example: duration 60, RTToGT 2
        /// and 30 s elapsed give 120 - 30 = 90. A null progress or game time gives 0, which
        /// CheckCraftComplete treats as complete.
        /// </summary>
        private static int GetCraftingGameTimeLeft(CraftingRecipeProgress recipeProgress, IGameTime gameTime)
        {
            if (recipeProgress != null && gameTime != null)
            {
                GameTimestamp currentTime = gameTime.Timestamp;
                GameTimestamp startTime = recipeProgress.StartTime;
                int elapsedSeconds = (int)(currentTime - startTime).TotalSeconds;

                int gameSeconds = Mathf.CeilToInt(recipeProgress.FinalCraftingDuration * gameTime.RTToGT);

                return Mathf.Max(gameSeconds - elapsedSeconds, 0);
            }

            return 0;
        }

        public static int GetCraftingRealTimeLeft(CraftingRecipeProgress recipeProgress, IGameTime gameTime)
        {
            int gameTimeLeft = GetCraftingGameTimeLeft(recipeProgress, gameTime);

            if (gameTime.RTToGT == 0) //avoid divide by zero
            {
                return 0;
            }
            // Converts back to real seconds and rounds up; in the example above, 90 / 2 gives 45.
            return Mathf.CeilToInt(gameTimeLeft / gameTime.RTToGT);
        }
    }
}
