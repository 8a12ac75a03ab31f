/*
 * Read side of crafting progress: gets one crafter's progress at one crafting site.
 */
using Moonfrost.Crafting.Data.Objects;

namespace Moonfrost.Crafting.Workers.Progress
{
    public interface ICraftingProgressChecker
    {
        CraftingProgress GetCrafterProgress(string crafterId, string craftingSiteId);
    }
}
