/*
 * Tests the crafting start, claim and debug-cancel processors against a real set of registered
 * services. The constructor fills the service locator with the data loaders, a progress manager
 * and the world state, then joins two inventories in an AutoInventory holding 6 wood. Start and
 * Claim each build a new processor and pass it to EngineLoop.Run, which pumps frames until its
 * task finishes. One progress manager is given in two argument positions to every processor, and
 * tests read back from it to see what a start recorded. Dispose destroys the services and the
 * world object, then runs one frame.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Items.Container;
using CALVAREN.PlayerData;
using Moonfrost.Crafting.Data;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers;
using Moonfrost.Crafting.Workers.Processors;
using Moonfrost.Crafting.Workers.Processors.Debug;
using Moonfrost.Crafting.Workers.Progress;
using Moonfrost.Game;
using Moonfrost.Items.Data;
using Moonfrost.Network;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Moonfrost.Tests
{
    /// <summary>
    /// Classes sharing this collection name are never run at the same time by xUnit, because they
    /// all replace the static ServiceLocator.Active.
    /// </summary>
    [Collection("ServiceLocator")]
    public sealed class CraftingTests : IDisposable
    {
        /// <summary>
        /// Item id for wood, handed to the item data service. A WoodenChair start takes 4 of it:
        /// the stack goes from 6 to 2.
        /// </summary>
        private const string Wood = "f233a8f4362fe5c2fba429d6cc4fe2c0";
        /// <summary>
        /// Default site for Start and the only site Claim uses. Progress is looked up per crafter
        /// and site, so a second start here counts as the same site.
        /// </summary>
        private const string Site = "workbench";

        private readonly GameObject _worldObject;
        private readonly WorldState _world;
        private readonly ItemDataService _items;
        private readonly ICraftingRecipeDataLoader _recipes;
        private readonly PlayerProfile _profile = new PlayerProfile();
        private readonly CraftingProgressManager _progress;
        private readonly Inventory _tools;
        private readonly Inventory _build;
        private readonly IInventoryProvider _inventory;
        /// <summary>
        /// CarrotSeeds is not in this list, which is why its start fails with
        /// UnlockingConditionUnmet.
        /// </summary>
        private readonly UnlockingData _unlocks = new UnlockingData("WoodenChair,WoodenChairPair");

        public CraftingTests()
        {
            // The boot's data loaders, then GameplayServiceManager's order: progress manager, world state.
            ServiceLocator.Create();
            ItemDataService.InsertClientTypes();
            ClientApplicationContext.Run();
            EngineLoop.Run(new CoroutineManagerInitializer().InstallServices());
            EngineLoop.Run(ServiceLocator.Active.Register(new NetworkService()));
            EngineLoop.Run(ServiceLocator.Active.Register(new EventBus()));
            EngineLoop.Run(new DataLoaderInitializer().InstallServices());
            _items = ServiceLocator.Active.Get<ItemDataService>();
            _recipes = ServiceLocator.Active.Get<CraftingRecipeDataService>().CraftingRecipeDataLoader;
            // The test keeps this instance so that it reads the same progress manager the locator
            // holds and the processors write to.
            _progress = new CraftingProgressManager(_profile);
            EngineLoop.Run(ServiceLocator.Active.Register(_progress));
            // WaitForCompletion loads the prefab synchronously. The instance is kept so that
            // Dispose can destroy it.
            _worldObject = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Moonfrost/Gameplay/WorldState").WaitForCompletion());
            _world = _worldObject.GetComponent<WorldState>();
            EngineLoop.Run(ServiceLocator.Active.Register(_world));

            // The config gets (!decorations, decorations), so the 2-slot tools inventory and the
            // 1-slot build inventory take opposite settings.
            _tools = NewInventory(2, false);
            _build = NewInventory(1, true);
            _inventory = new AutoInventory(_tools, _build);
            // All 6 wood go into the tools inventory, so every quantity assertion reads _tools.
            _tools.GenerateItem(Item(Wood), 6);
        }

        public void Dispose()
        {
            ServiceLocator.Active.DestroyAll();
            UnityEngine.Object.Destroy(_worldObject);
            // Object.Destroy takes effect at the end of a frame, so one frame is run to finish the
            // teardown before the next test.
            EngineLoop.Frames(1);
        }

        private Inventory NewInventory(int slots, bool decorations)
        {
            // Builds a data model with `slots` empty slots and waits for RefreshData before
            // returning, so callers get an inventory whose slots are already set up.
            var inventory = new Inventory(_items, new Inventory.InventoryConfig(!decorations, decorations));
            var data = new InventoryData();
            for (int i = 0; i < slots; i++)
            {
                data.ItemList.Add(new ItemSlotModel());
            }
            EngineLoop.Run(inventory.RefreshData(data, _items));
            return inventory;
        }

        private ClientItemAccessor Item(string id) => EngineLoop.Run(_items.GetItemAccessor(id));

        /// <summary>
        /// The empty first argument matches the empty key that the tests pass to GetCrafterProgress
        /// and SubscribeCrafterCraftingSite.
        /// </summary>
        private CraftResult Start(string recipeId, string site = Site) => EngineLoop.Run(new CraftStartProcessor(string.Empty, site, recipeId,
            _inventory, _unlocks, _world, _items, _recipes, _progress, _progress).TryProcess());

        private CraftResult Claim(string recipeId) => EngineLoop.Run(new CraftClaimProcessor(string.Empty, Site, recipeId,
            _inventory, _world, _items, _recipes, _progress, _progress).TryProcess());

        [Fact]
        public void StartChecksUnlockInputsAndBusySiteThenConsumesAndRecordsProgress()
        {
            var notified = new List<CraftingRecipeProgress>();
            // Collects every progress record published for this crafter and site.
            _progress.ProgressSubscriber.SubscribeCrafterCraftingSite(string.Empty, Site, notified.Add);

            Assert.Equal("UnlockingConditionUnmet", Start("CarrotSeeds").Message);
            // WoodenChairPair is unlocked, so this failure comes from the input check, which needs
            // more than the 6 wood held. The assertion uses the message text exactly as the
            // processor returns it.
            Assert.Equal("InsuficientInput", Start("WoodenChairPair").Message);

            Assert.Equal(CraftResultEnum.Success, Start("WoodenChair").Result);
            Assert.Equal(2, _tools.GetItemQuantityInInventory(Wood));
            CraftingRecipeProgress recorded = _progress.GetCrafterProgress(string.Empty, Site).GetRecipeProgress("WoodenChair");
            Assert.Equal(30, recorded.FinalCraftingDuration);
            // Only the successful start notified; the two refused starts published nothing.
            Assert.Single(notified);
            // The first chair is still recorded on the site, so a second start here is refused.
            Assert.Equal("CraftingSiteBusy", Start("WoodenChair").Message);
            // No frames have passed since the start, so the 30-duration craft is not finished and
            // cannot be claimed.
            Assert.Equal("NotCompleteYet", Claim("WoodenChair").Message);
        }

        [Fact]
        public void CancelGivesTheInputsBack()
        {
            Assert.Equal(CraftResultEnum.Success, Start("WoodenChair").Result);
            CraftResult cancelled = EngineLoop.Run(new CraftDebugCancelProcessor(string.Empty, Site, "WoodenChair",
                _inventory, _world, _items, _recipes, _progress, _progress).TryProcess());

            Assert.Equal(CraftResultEnum.Success, cancelled.Result);
            // The cancel returns all 4 consumed wood, bringing the stack back from 2 to 6.
            Assert.Equal(6, _tools.GetItemQuantityInInventory(Wood));
            // Cancelling removes the site's progress record completely rather than leaving an
            // empty one.
            Assert.Null(_progress.GetCrafterProgress(string.Empty, Site));
        }
    }
}
