/*
 * Runs a claim in a fixed order. It validates its inputs, fetches the recipe and unfolds it if
 * needed, then finds this recipe's progress for the crafter at the site. Next it checks that the
 * claim is ready, grants the outputs and only then removes the progress. Each failure returns Fail
 * with a message before the inventory, events or progress are touched. The item accessor loader is
 * optional: without it a folded recipe is used as fetched.
 */
using CALVAREN.Items.Data;
using CALVAREN.PlayerData;
using Cysharp.Threading.Tasks;
using Moonfrost.Crafting.Data;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers.Progress;
using Moonfrost.Crafting.Workers.Validators;
using Moonfrost.Items.Data;
using Moonfrost.Services;

namespace Moonfrost.Crafting.Workers.Processors
{
    /// <summary>Claims a finished recipe: puts its outputs into the inventory, announces them and clears the progress.</summary>
    public class CraftClaimProcessor : ICraftingProcessor
    {
        /// <summary>
        /// The three ids select what is claimed: progress is looked up by crafter and site, then by
        /// recipe id.
        /// </summary>
        private readonly string _crafterId;
        private readonly string _craftingSiteId;
        private readonly string _recipeId;
        private readonly IInventoryProvider _inventory;
        private readonly IGameTime _gameTime;
        private readonly IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;
        private readonly ICraftingRecipeDataLoader _recipeFetcher;
        private readonly ICraftingProgressChecker _craftingProgressChecker;
        private readonly ICraftingProgressModifier _craftingProgressModifier;

        public CraftClaimProcessor(string crafterId, string craftingSiteId, string recipeId, IInventoryProvider inventory, IGameTime gameTime,
            IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader, ICraftingRecipeDataLoader recipeFetcher,
            ICraftingProgressChecker craftingProgressChecker, ICraftingProgressModifier craftingProgressModifier)
        {
            _crafterId = crafterId;
            _craftingSiteId = craftingSiteId;
            _recipeId = recipeId;
            _inventory = inventory;
            _gameTime = gameTime;
            _itemAccessorLoader = itemAccessorLoader;
            _recipeFetcher = recipeFetcher;
            _craftingProgressChecker = craftingProgressChecker;
            _craftingProgressModifier = craftingProgressModifier;
        }

        public async UniTask<CraftResult> TryProcess()
        {
            // The item accessor loader is not checked here; a null one only skips unfolding.
            if (_crafterId == null || _craftingSiteId == null || _recipeId == null || _inventory == null || _gameTime == null
                || _recipeFetcher == null || _craftingProgressChecker == null || _craftingProgressModifier == null)
            {
                return new CraftResult(CraftResultEnum.Fail, "Invalid input parameters.");
            }

            CraftingRecipeDefinition recipe = await _recipeFetcher.GetAsync(_recipeId);
            if (recipe == null)
            {
                return new CraftResult(CraftResultEnum.Fail, "Crafting Recipe not found");
            }
            // Unfolding is awaited before validation, so the validator and the output loop both
            // see the unfolded recipe.
            if (!recipe.Unfolded && _itemAccessorLoader != null)
            {
                await recipe.Unfold(_itemAccessorLoader);
            }

            // The null-conditional covers both a crafter with no progress at this site and a site
            // progress without this recipe.
            CraftingRecipeProgress recipeProgress = _craftingProgressChecker.GetCrafterProgress(_crafterId, _craftingSiteId)?.GetRecipeProgress(_recipeId);
            if (recipeProgress == null)
            {
                return new CraftResult(CraftResultEnum.Fail, "Crafting Progress not found");
            }

            // The validator judges readiness from the recipe, inventory, progress and game time;
            // on failure the message is the state's enum name.
            CraftClaimValidationState state = CraftClaimValidator.CheckReadyToClaim(recipe, _inventory, recipeProgress, _gameTime);
            if (state != CraftClaimValidationState.Valid)
            {
                return new CraftResult(CraftResultEnum.Fail, state.ToString());
            }

            // Items are granted even without a service locator or event bus; only the events are
            // skipped.
            EventBus eventBus = ServiceLocator.Active?.Get<EventBus>();
            // Each output is added and announced in turn, so a recipe with two outputs publishes
            // two ItemCraftedEventArgs.
            foreach (CraftingRecipeComponent output in recipe.Outputs)
            {
                _inventory.GenerateItem(output.ItemAccessor, output.Quantity);
                eventBus?.Publish(new GameEvent.ItemCraftedEventArgs(output.ItemAccessor, output.Quantity));
            }

            // Progress is removed only after all outputs are granted. When the modifier is
            // CraftingProgressManager, this also notifies subscribers of this crafter and site.
            _craftingProgressModifier.RemoveCrafterRecipeProgress(_crafterId, _craftingSiteId, recipeProgress);

            return new CraftResult(CraftResultEnum.Success, "Crafting claimed");
        }
    }
}
