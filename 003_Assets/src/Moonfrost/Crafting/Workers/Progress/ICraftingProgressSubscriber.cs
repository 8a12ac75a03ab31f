/*
 * Registers or drops a callback that receives recipe progress for one crafter at one crafting
 * site; both calls take the same id pair and callback.
 */
using System;
using Moonfrost.Crafting.Data.Objects;

namespace Moonfrost.Crafting.Workers.Progress
{
    public interface ICraftingProgressSubscriber
    {
        void SubscribeCrafterCraftingSite(string crafterId, string craftingSiteId, Action<CraftingRecipeProgress> callback);

        void UnsubscribeCrafterCraftingSite(string crafterId, string craftingSiteId, Action<CraftingRecipeProgress> callback);
    }
}
