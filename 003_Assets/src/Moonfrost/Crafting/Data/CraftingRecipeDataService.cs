/*
 * Game service that builds the crafting recipe loader on Initialize, giving it the ItemDataService
 * as its item accessor source, and clears the loader's cache on Destroy.
 */
using System;

using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Data.DataLoading;
using Moonfrost.Items.Data;
using Moonfrost.Services;

namespace Moonfrost.Crafting.Data
{
	public class CraftingRecipeDataService : IGameService
	{
		private readonly string _name = "Crafting Recipe Data";

		private CraftingRecipeSODataLoader m_craftingRecipeDataLoader;

		#region Properties

		public string Name => _name;
		public ICraftingRecipeDataLoader CraftingRecipeDataLoader => m_craftingRecipeDataLoader;

		#endregion // Properties

		#region IGameService

		public void Initialize(Action<bool> callback)
		{
			// ItemDataService must already be registered on the active locator, since the recipe
			// loader needs it to unfold recipe components.
			var itemDataLoader = ServiceLocator.Active.Get<ItemDataService>();
			m_craftingRecipeDataLoader = new(itemDataLoader);

			callback?.Invoke(true);
		}

		public void Destroy()
		{
			m_craftingRecipeDataLoader.ClearCache();
		}

		#endregion // IGameService
	}
}
