/*
 * Reverses a started recipe. It runs the same null check, recipe fetch, unfold and progress lookup
 * as a claim. The cancel validator then checks the recipe against the inventory, each listed input
 * is regenerated, and the recipe's progress is removed. No event is published. Any failure returns
 * Fail before the inventory or progress changes.
 */
using CALVAREN.Items.Data;
using CALVAREN.PlayerData;
using Cysharp.Threading.Tasks;
using Moonfrost.Crafting.Data;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers.Progress;
using Moonfrost.Crafting.Workers.Validators;
using Moonfrost.Items.Data;

namespace Moonfrost.Crafting.Workers.Processors.Debug
{
    /// <summary>Cancels a started recipe: gives its inputs back and clears the progress.</summary>
    public class CraftDebugCancelProcessor : ICraftingProcessor
    {
        private readonly string m_crafterID;
        private readonly string m_craftingSiteID;
        private readonly string m_recipeID;
        private readonly IInventoryProvider m_inventory;
        private readonly IGameTime m_gameTime;
        private readonly IItemAccessorLoader<ClientItemAccessor> m_itemAccessorLoader;
        private readonly ICraftingRecipeDataLoader m_recipeFetcher;
        private readonly ICraftingProgressChecker m_craftingProgressChecker;
        private readonly ICraftingProgressModifier m_craftingProgressModifier;

        public CraftDebugCancelProcessor(string crafterId, string craftingSiteId, string recipeId, IInventoryProvider inventory, IGameTime gameTime,
            IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader, ICraftingRecipeDataLoader recipeFetcher,
            ICraftingProgressChecker craftingProgressChecker, ICraftingProgressModifier craftingProgressModifier)
        {
            m_crafterID = crafterId;
            m_craftingSiteID = craftingSiteId;
            m_recipeID = recipeId;
            m_inventory = inventory;
            m_gameTime = gameTime;
            m_itemAccessorLoader = itemAccessorLoader;
            m_recipeFetcher = recipeFetcher;
            m_craftingProgressChecker = craftingProgressChecker;
            m_craftingProgressModifier = craftingProgressModifier;
        }

        public async UniTask<CraftResult> TryProcess()
        {
            if (m_crafterID == null || m_craftingSiteID == null || m_recipeID == null || m_inventory == null
                || m_recipeFetcher == null || m_craftingProgressChecker == null || m_craftingProgressModifier == null)
            {
                return new CraftResult(CraftResultEnum.Fail, "Invalid input parameters.");
            }

            CraftingRecipeDefinition recipe = await m_recipeFetcher.GetAsync(m_recipeID);
            if (recipe == null)
            {
                return new CraftResult(CraftResultEnum.Fail, "Crafting Recipe not found");
            }
            // Unfolding is awaited first, so the validator and the input loop see the unfolded
            // recipe.
            if (!recipe.Unfolded && m_itemAccessorLoader != null)
            {
                await recipe.Unfold(m_itemAccessorLoader);
            }

            // The null-conditional covers both a crafter with no progress at this site and a site
            // progress without this recipe.
            CraftingRecipeProgress recipeProgress = m_craftingProgressChecker.GetCrafterProgress(m_crafterID, m_craftingSiteID)?.GetRecipeProgress(m_recipeID);
            if (recipeProgress == null)
            {
                return new CraftResult(CraftResultEnum.Fail, "Crafting Progress not found");
            }

            // Checked before any input is returned, so a failed cancel leaves the inventory and
            // progress as they were.
            if (CraftCancelValidator.CheckCancelValid(recipe, m_inventory) != CraftCancelValidationState.Valid)
            {
                return new CraftResult(CraftResultEnum.Fail, CraftCancelValidationState.NoSpaceInInventory.ToString());
            }

            // Quantities come from the recipe's Inputs, not from the progress; a null Inputs list
            // gives nothing back.
            if (recipe.Inputs != null)
            {
                foreach (CraftingRecipeComponent input in recipe.Inputs)
                {
                    m_inventory.GenerateItem(input.ItemAccessor, input.Quantity);
                }
            }

            // Progress is removed only after the inputs are back. With CraftingProgressManager
            // this also notifies subscribers of the crafter and site.
            m_craftingProgressModifier.RemoveCrafterRecipeProgress(m_crafterID, m_craftingSiteID, recipeProgress);

            return new CraftResult(CraftResultEnum.Success, "Crafting cancelled");
        }
    }
}
