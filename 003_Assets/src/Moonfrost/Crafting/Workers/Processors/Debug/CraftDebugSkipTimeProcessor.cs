using Cysharp.Threading.Tasks;

using Moonfrost.Crafting.Data;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers.Progress;
using Moonfrost.Crafting.Workers.Validators;

namespace Moonfrost.Crafting.Workers.Processors.Debug
{
    /// <summary>
    /// Debug processor that finishes an active craft at once. It swaps the craft's progress for one
    /// with the same recipe and start time and a zero duration.
    /// </summary>
    public class CraftDebugSkipTimeProcessor : ICraftingProcessor
    {
        #region Variables

        private string                            m_crafterID;
        private string                            m_craftingSiteID;
        private string                            m_recipeID;
        private IGameTime                         m_gameTime;
        private ICraftingRecipeDataLoader         m_recipeFetcher;
        private ICraftingProgressChecker          m_craftingProgressChecker;
        private ICraftingProgressModifier         m_craftingProgressModifier;
        #endregion

        public CraftDebugSkipTimeProcessor(string crafterId, string craftingSiteID, string recipeID, IGameTime gameTime, ICraftingRecipeDataLoader recipeFetcher
            , ICraftingProgressChecker craftingProgressChecker, ICraftingProgressModifier craftingProgressModifier)
        {
            m_crafterID                = crafterId;
            m_craftingSiteID           = craftingSiteID;
            m_recipeID                 = recipeID;
            m_gameTime                 = gameTime;
            m_recipeFetcher            = recipeFetcher;
            m_craftingProgressChecker  = craftingProgressChecker;
            m_craftingProgressModifier = craftingProgressModifier;
        }

        public async UniTask<CraftResult> TryProcess()
        {
            // The fetch and lookup guard their own nulls, so ValidateCraftSkipTime can name the
            // failing check. A null fetcher or recipe ID gives a null definition, and a null
            // checker gives a null progress.
            CraftingRecipeDefinition recipeDefinition = m_recipeFetcher != null && m_recipeID != null ? await m_recipeFetcher.GetAsync(m_recipeID) : null;
            CraftingRecipeProgress recipeProgress = m_craftingProgressChecker?.GetCrafterProgress(m_crafterID, m_craftingSiteID)?.GetRecipeProgress(m_recipeID);
            if (!ValidateCraftSkipTime(recipeDefinition, recipeProgress, out CraftResult craftResult))
            {
                return craftResult;
            }
            AlterCraftingProgression(m_crafterID, m_craftingSiteID, recipeProgress, m_craftingProgressModifier);
            // Success carries no message, unlike the other processors.
            return new(CraftResultEnum.Success);
        }

        /// <summary>
        /// <para>Verifies if the player is able to skip game time for the given crafting progress. The check fails if the validation returns
        /// <see cref="CraftSkipTimeValidationState.Invalid"/> or <see cref="CraftSkipTimeValidationState.CraftingAlreadyComplete"/>.</para>
        /// <para>If the check fails (<paramref name="craftResult"/> is not equal to null), the player is unable to skip the time and should warn the player about it.</para>
        /// </summary>
        /// <param name="recipeDefinition">Crafting recipe of the current active crafting progress.</param>
        /// <param name="recipeProgress">Crafting progress activated by the player.</param>
        /// <param name="craftResult">If the skip time fails, contains the reason.</param>
        /// <returns>True if it's valid to skip the active crafting progress.</returns>
        private bool ValidateCraftSkipTime(
            CraftingRecipeDefinition            recipeDefinition,
            CraftingRecipeProgress              recipeProgress,
            out CraftResult                     craftResult)
        {
            craftResult = null;

            // Checked first, so a null dependency is reported as invalid input and not as a
            // missing recipe or progress.
            if (m_crafterID == null || m_craftingSiteID == null || m_recipeID == null || m_gameTime == null
                || m_recipeFetcher == null || m_craftingProgressChecker == null || m_craftingProgressModifier == null)
            {
                craftResult = new CraftResult(CraftResultEnum.Fail, "Invalid input parameters.");
                return false;
            }

            if (recipeDefinition == null)
            {
                craftResult = new CraftResult(CraftResultEnum.Fail, "Crafting Recipe not found");
                return false;
            }

            if (recipeProgress == null) {
                craftResult = new CraftResult(CraftResultEnum.Fail, "Crafting Progress not found");
                return false;
            }

            // Null progress or game time counts as complete, so it ends as
            // CraftingAlreadyComplete. Valid falls through the switch to true.
            CraftSkipTimeValidationState validationState = CraftSkipTimeValidator.CheckSkipTimeValid(recipeProgress, m_gameTime);

            switch (validationState)
            {
                case CraftSkipTimeValidationState.Invalid:
                    craftResult = new CraftResult(CraftResultEnum.Fail);
                    return false;
                case CraftSkipTimeValidationState.CraftingAlreadyComplete:
                    // A distinct result kind lets callers tell an already finished craft from a
                    // failure.
                    craftResult = new CraftResult(CraftResultEnum.CraftingAlreadyComplete, "Crafting already complete");
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Removes and replaces the active crafting progress with a new one that is set to complete instantly.
        /// </summary>
        /// <param name="crafterID">ID of the crafter that's performing the recipe.</param>
        /// <param name="craftingSiteID">ID of the crafting site holding the progress.</param>
        /// <param name="recipeProgress">Crafting progress, created by crafting recipe.</param>
        /// <param name="craftingProgressModifier">Handles adding/removing crafting progress across all sites for all crafters.</param>
        private void AlterCraftingProgression(string crafterID, string craftingSiteID, CraftingRecipeProgress recipeProgress, ICraftingProgressModifier craftingProgressModifier)
        {
            // Remove then add: subscribers of this crafter and site are called twice, first with
            // the old progress and then with the new one.
            craftingProgressModifier.RemoveCrafterRecipeProgress(crafterID, craftingSiteID, recipeProgress);
            
            // With duration 0 the game seconds needed are ceil(0 × RTToGT) = 0. The time left is
            // then max(0 − elapsed, 0) = 0, so the claim check sees the craft as complete.
            CraftingRecipeProgress newCraftingRecipeProgress = new
                (
                    recipeProgress.RecipeId,
                    recipeProgress.StartTime,
                    0
                );
            
            craftingProgressModifier.AddCrafterRecipeProgress(crafterID, craftingSiteID, newCraftingRecipeProgress);
        }
    }
}
