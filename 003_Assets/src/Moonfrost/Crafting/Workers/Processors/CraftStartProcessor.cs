/*
 * Starts a recipe in a fixed order. It validates its inputs, fetches the recipe and unfolds it if
 * needed, and reads the crafter's whole progress at the site. The start validator then checks the
 * recipe against that progress, the inventory and the unlocks. A missing progress is passed to the
 * validator rather than failing early. After a Valid state, it consumes every input and records a
 * new progress stamped with the current game time and the recipe's crafting time. Any failure
 * returns Fail before the inventory or progress changes.
 */
using CALVAREN.Items.Data;
using CALVAREN.PlayerData;
using Cysharp.Threading.Tasks;
using Moonfrost.Crafting.Data;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers.Progress;
using Moonfrost.Crafting.Workers.Validators;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;

namespace Moonfrost.Crafting.Workers.Processors
{
    /// <summary>Starts a recipe at a site: checks it, takes its inputs from the inventory and records its progress.</summary>
    public class CraftStartProcessor : ICraftingProcessor
    {
        private readonly string _crafterId;
        private readonly string _craftingSiteId;
        private readonly string _recipeId;
        private readonly IInventoryProvider _inputInventory;
        /// <summary>
        /// Unlocks are passed only to the start validator and are not part of the null check.
        /// </summary>
        private readonly UnlockingData _unlocks;
        private readonly IGameTime _gameTime;
        private readonly IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;
        private readonly ICraftingRecipeDataLoader _recipeFetcher;
        private readonly ICraftingProgressChecker _craftingProgressChecker;
        private readonly ICraftingProgressModifier _craftingProgressModifier;

        public CraftStartProcessor(string crafterId, string craftingSiteId, string recipeId, IInventoryProvider inputInventory, UnlockingData unlocks,
            IGameTime gameTime, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader, ICraftingRecipeDataLoader recipeFetcher,
            ICraftingProgressChecker craftingProgressChecker, ICraftingProgressModifier craftingProgressModifier)
        {
            _crafterId = crafterId;
            _craftingSiteId = craftingSiteId;
            _recipeId = recipeId;
            _inputInventory = inputInventory;
            _unlocks = unlocks;
            _gameTime = gameTime;
            _itemAccessorLoader = itemAccessorLoader;
            _recipeFetcher = recipeFetcher;
            _craftingProgressChecker = craftingProgressChecker;
            _craftingProgressModifier = craftingProgressModifier;
        }

        public async UniTask<CraftResult> TryProcess()
        {
            // _unlocks and the item accessor loader may be null as far as this check goes.
            if (_crafterId == null || _craftingSiteId == null || _recipeId == null || _inputInventory == null || _gameTime == null
                || _recipeFetcher == null || _craftingProgressChecker == null || _craftingProgressModifier == null)
            {
                return new CraftResult(CraftResultEnum.Fail, "Invalid input parameters.");
            }

            CraftingRecipeDefinition recipe = await _recipeFetcher.GetAsync(_recipeId);
            if (recipe == null)
            {
                return new CraftResult(CraftResultEnum.Fail, "Crafting Recipe not found");
            }
            // Unfolding is awaited before validation, so the validator and the input loop see the
            // unfolded recipe.
            if (!recipe.Unfolded && _itemAccessorLoader != null)
            {
                await recipe.Unfold(_itemAccessorLoader);
            }

            // This may be null when the crafter has no progress at this site; the validator
            // receives it as is.
            CraftingProgress progress = _craftingProgressChecker.GetCrafterProgress(_crafterId, _craftingSiteId);
            CraftStartValidationState state = CraftStartValidator.CheckRecipeRequirements(recipe, progress, _inputInventory, _unlocks);
            if (state != CraftStartValidationState.Valid)
            {
                // The failure message is the validation state's enum name.
                return new CraftResult(CraftResultEnum.Fail, state.ToString());
            }

            // A recipe with null Inputs consumes nothing and still starts.
            if (recipe.Inputs != null)
            {
                foreach (CraftingRecipeComponent input in recipe.Inputs)
                {
                    _inputInventory.ConsumeItem(input.ItemAccessor, input.Quantity);
                }
            }

            // Inputs are consumed before progress is recorded, and both happen only after
            // validation passed.
            var recipeProgress = new CraftingRecipeProgress(recipe.Id, _gameTime.Timestamp, recipe.CraftingTime);
            // When the modifier is CraftingProgressManager, this creates the profile's container
            // if needed and notifies subscribers of this crafter and site.
            _craftingProgressModifier.AddCrafterRecipeProgress(_crafterId, _craftingSiteId, recipeProgress);

            return new CraftResult(CraftResultEnum.Success, "Crafting started");
        }
    }
}
