/*
 * Registers the item, map and crafting recipe data services with the active ServiceLocator. Each
 * Register call is awaited before the next one starts, so they complete in that order.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Crafting.Data;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using Moonfrost.WorldMap.Data;

namespace Moonfrost.Game
{
    public class DataLoaderInitializer : IInstaller
    {
        public async UniTask InstallServices()
        {
            await ServiceLocator.Active.Register<ItemDataService>(_itemDataService);
            await ServiceLocator.Active.Register<MapDataLoaderService>(_mapDataLoaderService);
            await ServiceLocator.Active.Register<CraftingRecipeDataService>(_craftingRecipeDataService);
        }

        /// <summary>
        /// Each installer creates its own service instances when it is constructed, and those
        /// instances are what get registered.
        /// </summary>
        private MapDataLoaderService _mapDataLoaderService = new MapDataLoaderService();
        private CraftingRecipeDataService _craftingRecipeDataService = new CraftingRecipeDataService();
        private ItemDataService _itemDataService = new ItemDataService();
    }
}
