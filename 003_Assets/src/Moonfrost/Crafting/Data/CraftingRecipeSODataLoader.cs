/*
 * Addressables-backed loader for CraftingRecipeDefinition assets keyed by string ID; after the
 * base class post-processes a recipe asynchronously, it unfolds the recipe so every input and
 * output component gets its item accessor from the injected loader.
 */
using Cysharp.Threading.Tasks;

using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Data.DataLoading;
using Moonfrost.Items.Data;

using CALVAREN.Items.Data;

using UnityEngine;

namespace Moonfrost.Crafting.Data
{
	public class CraftingRecipeSODataLoader
		: AddressablesSODataLoader<CraftingRecipeDefinition, string>,
		  ICraftingRecipeDataLoader
	{
		private const string kCraftingDefaultPath     = "Moonfrost/CraftingRecipe/";
		private const string kCraftingDefaultTemplate = "{0}_CraftingRecipe";
		private const string kCraftingDefaultLabel    = "CraftingRecipe";

		private readonly IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;

		public CraftingRecipeSODataLoader(IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
			: base(kCraftingDefaultPath, kCraftingDefaultTemplate, kCraftingDefaultLabel, 20)
		{
			_itemAccessorLoader = itemAccessorLoader;
		}

		/// <summary>
		/// The synchronous path logs an error and returns the base result without unfolding, so its
		/// components get no item accessors.
		/// </summary>
		protected override CraftingRecipeDefinition PostProcessItem(CraftingRecipeDefinition item)
		{
			Debug.LogError("Loading crafting recipe definitions synchronously is not supported.");
			return base.PostProcessItem(item);
		}

		protected override async UniTask<CraftingRecipeDefinition> PostProcessItemAsync(CraftingRecipeDefinition item)
		{
			// Base post-processing runs first, and Unfold then works on the item it returns.
			item = await base.PostProcessItemAsync(item);
			await item.Unfold(_itemAccessorLoader);
			return item;
		}
	}
}
