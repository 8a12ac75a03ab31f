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
        private readonly string _crafterId;
        private readonly string _craftingSiteId;
        private readonly string _recipeId;
        private readonly IInventoryProvider _inventory;
        private readonly IGameTime _gameTime;
        private readonly IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;
        private readonly ICraftingRecipeDataLoader _recipeFetcher;
        private readonly ICraftingProgressChecker _craftingProgressChecker;
        private readonly ICraftingProgressModifier _craftingProgressModifier;

        public CraftDebugCancelProcessor(string crafterId, string craftingSiteId, string recipeId, IInventoryProvider inventory, IGameTime gameTime,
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
            if (_crafterId == null || _craftingSiteId == null || _recipeId == null || _inventory == null
                || _recipeFetcher == null || _craftingProgressChecker == null || _craftingProgressModifier == null)
            {
                return new CraftResult(CraftResultEnum.Fail, "Invalid input parameters.");
            }

            CraftingRecipeDefinition recipe = await _recipeFetcher.GetAsync(_recipeId);
            if (recipe == null)
            {
                return new CraftResult(CraftResultEnum.Fail, "Crafting Recipe not found");
            }
            if (!recipe.Unfolded && _itemAccessorLoader != null)
            {
                await recipe.Unfold(_itemAccessorLoader);
            }

            CraftingRecipeProgress recipeProgress = _craftingProgressChecker.GetCrafterProgress(_crafterId, _craftingSiteId)?.GetRecipeProgress(_recipeId);
            if (recipeProgress == null)
            {
                return new CraftResult(CraftResultEnum.Fail, "Crafting Progress not found");
            }

            if (CraftCancelValidator.CheckCancelValid(recipe, _inventory) != CraftCancelValidationState.Valid)
            {
                return new CraftResult(CraftResultEnum.Fail, CraftCancelValidationState.NoSpaceInInventory.ToString());
            }

            if (recipe.Inputs != null)
            {
                foreach (CraftingRecipeComponent input in recipe.Inputs)
                {
                    _inventory.GenerateItem(input.ItemAccessor, input.Quantity);
                }
            }

            _craftingProgressModifier.RemoveCrafterRecipeProgress(_crafterId, _craftingSiteId, recipeProgress);

            return new CraftResult(CraftResultEnum.Success, "Crafting cancelled");
        }
    }
}
