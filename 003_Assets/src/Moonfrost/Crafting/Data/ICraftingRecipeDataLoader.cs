/*
 * Loads crafting recipe definitions by string id or as a collection, with a cache that can be
 * cleared.
 */
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Data.DataLoading;

namespace Moonfrost.Crafting.Data
{
	public interface ICraftingRecipeDataLoader : IDataLoader<CraftingRecipeDefinition, string>, ICollectionDataLoader<CraftingRecipeDefinition>
	{
		void ClearCache();
	}
}
