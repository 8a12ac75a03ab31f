/*
 * Write side of crafting progress: adds or removes a recipe progress entry for a crafter at a
 * crafting site, keyed by both ids.
 */
using Moonfrost.Crafting.Data.Objects;

namespace Moonfrost.Crafting.Workers.Progress
{
    public interface ICraftingProgressModifier
    {
        void AddCrafterRecipeProgress(string crafterId, string craftingSiteId, CraftingRecipeProgress crafterRecipeProgress);

        void RemoveCrafterRecipeProgress(string crafterId, string craftingSiteId, CraftingRecipeProgress crafterRecipeProgress);
    }
}
