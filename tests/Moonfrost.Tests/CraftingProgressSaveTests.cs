/*
 * Checks that crafting progress survives a round trip through the container's JSON string.
 * Progress is stored under an owner key and a crafter key, and the test shows that a lookup under
 * a different owner finds nothing. It also shows that removing a crafter's only recipe removes the
 * crafter's entry. The container starts from an empty string, which it treats as holding no
 * progress.
 */
using Moonfrost.Crafting.Data.Objects;
using Xunit;

namespace Moonfrost.Tests
{
    public class CraftingProgressSaveTests
    {
        [Fact]
        public void ProgressSurvivesTheSaveStringAndTheLastRemovalClearsTheSite()
        {
            var container = new CraftingProgressDictionaryContainer(string.Empty);
            // The fractional seconds value, 9 × 3600 + 12.5 = 32412.5, checks that the part after
            // the decimal point survives saving.
            var started = new GameTimestamp { Day = 3, Seconds = 9 * 3600f + 12.5f };
            container.AddCrafterRecipeProgress(string.Empty, "workbench", new CraftingRecipeProgress("WoodenChair", started, 30));
            container.AddCrafterRecipeProgress("npc", "oven", new CraftingRecipeProgress("Bread", default, 5));

            var reloaded = new CraftingProgressDictionaryContainer(container.SerializeJSON());

            CraftingRecipeProgress chair = reloaded.GetCrafterRecipeProgress(string.Empty, "workbench", "WoodenChair");
            Assert.Equal(started.ToString(), chair.StartTime.ToString());
            Assert.Equal(30, chair.FinalCraftingDuration);
            // The oven was stored under "npc", so the same crafter id under the empty owner must
            // give null.
            Assert.Null(reloaded.GetCrafterProgress(string.Empty, "oven"));
            Assert.NotNull(reloaded.GetCrafterRecipeProgress("npc", "oven", "Bread"));

            // Workbench held only the chair, so removing it must leave no progress entry for that
            // crafter.
            reloaded.RemoveCrafterRecipeProgress(string.Empty, "workbench", chair);
            Assert.Null(reloaded.GetCrafterProgress(string.Empty, "workbench"));
        }
    }
}
