/*
 * Tests the player profile's save round trip against the real item data, with services booted in
 * the game's boot order. Each test instance gets a fresh ServiceLocator and its own temporary
 * persistentDataPath. StartProfile registers a new PlayerProfile and loads it from whatever the
 * SaveManager currently holds. The test changes a started profile, writes its JSON into the save
 * manager and starts a second profile to check that the changes came back.
 */
using System;
using System.IO;
using Moonfrost.Game;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.SaveSystem;
using Moonfrost.Services;
using UnityEngine;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class ItemsJobTests : IDisposable
    {
        /// <summary>
        /// Item ids compared as opaque strings against the slots of the starting profile.
        /// </summary>
        private const string WateringCan = "41ca9eba2afd7f7eb804a1dc73d8e936";
        private const string Hoe = "9f30767cf9034d700cc35303a67b91a5";
        private const string CarrotSeeds = "ffa9c8d95f8cad3cf4e2aba4e79a2f6b";
        private const string Chair = "f9c1350b35179490ed36a6a0dd6850db";

        private readonly EventBus _bus = new EventBus();
        private readonly SaveManager _save;
        private readonly ItemDataService _items;

        // The boot order of BootSetup.SetupServices, for the services the item jobs use.
        public ItemsJobTests()
        {
            // A new folder under the temp path for each test instance keeps other tests' save
            // files out of this one.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "moonfrost-itemsjob-" + Guid.NewGuid().ToString("N"));
            ServiceLocator.Create();
            ItemDataService.InsertClientTypes();
            ClientApplicationContext.Run();
            EngineLoop.Run(new CoroutineManagerInitializer().InstallServices());
            EngineLoop.Run(new DataLoaderInitializer().InstallServices());
            EngineLoop.Run(ServiceLocator.Active.Register(_bus));
            _save = new SaveManager();
            EngineLoop.Run(ServiceLocator.Active.Register(_save));
            // ItemDataService is not registered here by hand; it is fetched after
            // DataLoaderInitializer has installed it.
            _items = ServiceLocator.Active.Get<ItemDataService>();
        }

        public void Dispose()
        {
            ServiceLocator.Active.DestroyAll();
            // One frame lets deferred destruction of the services' objects take effect before the
            // next test.
            EngineLoop.Frames(1);
        }

        /// <summary>
        /// LoadPlayerData reads the SaveManager's current profile data, so a profile started after
        /// ProfileSaveData.playerProfile was written starts from that save.
        /// </summary>
        private PlayerProfile StartProfile()
        {
            var profile = new PlayerProfile();
            EngineLoop.Run(ServiceLocator.Active.Register(profile));
            profile.SetEquipmentMediator(new PlayerEquipmentMediator());
            EngineLoop.Run(profile.LoadPlayerData());
            return profile;
        }

        [Fact]
        public void StartingProfileRoundTripsThroughTheSave()
        {
            var profile = StartProfile();
            // A fresh profile starts with the watering can in slot 0, a stack of 10 in slot 2, a
            // chair in the build inventory and an 8-slot hotbar.
            Assert.Equal(WateringCan, profile.ToolInventory.GetItemSlot(0).ItemId);
            Assert.Equal(10, profile.ToolInventory.GetItemSlot(2).Quantity);
            Assert.Equal(Chair, profile.BuildInventory.GetItemSlot(0).ItemId);
            Assert.Equal(8, profile.Hotbar.Size);

            // Hotbar index 1 holds the hoe, which the reloaded profile must report as its active
            // slot.
            profile.Hotbar.SetCurrentIndex(1);
            profile.Equipment.Head.SetItem(EngineLoop.Run(_items.GetItemAccessor(WateringCan)), 1);
            // Consuming 4 of the 10 leaves the 6 checked after reload.
            profile.ToolInventory.ConsumeItem(profile.ToolInventory.GetItemSlot(2), 4);
            profile.UnlockingData.UnlockRecipe("recipe1");
            profile.GoalProgression.AdvanceToNextStep();

            // The serialized profile is placed where the second StartProfile reads it.
            _save.ProfileSaveData.playerProfile = profile.SerializeJSON();
            var loaded = StartProfile();

            Assert.Equal(Hoe, loaded.Hotbar.ActiveSlot.ItemId);
            Assert.Equal(6, loaded.ToolInventory.GetItemSlot(2).Quantity);
            Assert.Equal(WateringCan, loaded.Equipment.Head.ItemId);
            // The starting chair stack, untouched here, reloads as 2.
            Assert.Equal(2, loaded.BuildInventory.GetItemSlot(0).Quantity);
            Assert.Contains("recipe1", loaded.UnlockingData.Recipes);
            Assert.Equal(1, loaded.GoalProgression.TrackStep);
        }
    }
}
