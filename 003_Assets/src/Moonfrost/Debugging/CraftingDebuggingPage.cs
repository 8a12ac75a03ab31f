/*
 * Debug sheet page with buttons to unlock every crafting recipe and to grant the outputs of every
 * recipe. Each click starts a forgotten UniTask. Each task looks up the player profile and the
 * recipe data service with its loader, returns silently if any of them is null, and then awaits
 * the whole recipe list. Unlocking records each recipe id on the profile's UnlockingData. Crafting
 * skips the recipes themselves and generates each output item straight into the profile's
 * AutoInventory.
 */
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityDebugSheet.Runtime.Core.Scripts;
using UnityEngine;
using Moonfrost.Services;
using Moonfrost.PlayerData;
using Moonfrost.Crafting.Data;

namespace Moonfrost.Debugging
{
    public class CraftingDebuggingPage : DefaultDebugPageBase
    {
        protected override string Title { get; } = "Crafting";

        public override Task Initialize()
        {
            AddButton("Unlock All Recipes", OnUnlockAllRecipes);
            AddButton("Craft All Recipes", OnCraftAllRecipes);

            return Task.CompletedTask;
        }

        private void OnUnlockAllRecipes()
        {
            UnlockAllRecipesTask().Forget();
        }

        private async UniTask UnlockAllRecipesTask()
        {
            var playerProfile = ServiceLocator.Active.Get<PlayerProfile>();

            if (playerProfile == null)
            {
                return;
            }

            var recipeDataService = ServiceLocator.Active.Get<CraftingRecipeDataService>();

            // The loader is checked as well as the service, because GetAllAsync is called on it
            // below.
            if (recipeDataService == null || recipeDataService.CraftingRecipeDataLoader == null)
            {
                return;
            }

            var allRecipes = await recipeDataService.CraftingRecipeDataLoader.GetAllAsync();

            foreach (var recipe in allRecipes)
            {
                playerProfile.UnlockingData.UnlockRecipe(recipe.Id);
            }
        }

        private void OnCraftAllRecipes()
        {
            CraftAllRecipesTask().Forget();
        }

        private async UniTask CraftAllRecipesTask()
        {
            var playerProfile = ServiceLocator.Active.Get<PlayerProfile>();

            if (playerProfile == null)
            {
                return;
            }

            var recipeDataService = ServiceLocator.Active.Get<CraftingRecipeDataService>();

            if (recipeDataService == null || recipeDataService.CraftingRecipeDataLoader == null)
            {
                return;
            }

            var allRecipes = await recipeDataService.CraftingRecipeDataLoader.GetAllAsync();

            // Every recipe is granted, unlocked or not, so an item that is the output of two
            // recipes is generated twice.
            foreach (var recipe in allRecipes)
            {
                foreach (var output in recipe.Outputs)
                {
                    // An output without an item accessor is logged with the recipe name and
                    // skipped, and the remaining outputs and recipes still run.
                    if (output.ItemAccessor == null)
                    {
                        Debug.LogError($"Recipe with misconfigured output: {recipe.name}");
                        continue;
                    }

                    // Grants one full stack: MaxStackSize, or 99 when it is 0. For example, a max
                    // stack of 20 gives 20 items, and a max stack of 0 gives 99.
                    playerProfile.AutoInventory.GenerateItem(output.ItemAccessor, output.ItemAccessor.MaxStackSize == 0 ? 99 : output.ItemAccessor.MaxStackSize);
                }
            }
        }
    }
}
