/*
 * Tests item use on farm tiles through the ItemUseWorld helper. The helper equips an item by id,
 * uses it on a tile, reports whether the use was accepted, and lets game time run. Every test
 * works on its own tile. Hoe, watering can and seeds have to be used in that order for a plant to
 * grow, and the harvest both drops loot and clears the tile. Refused uses change nothing, and
 * every accepted use publishes events on the EventBus.
 */
using System;
using Moonfrost.Items;
using Moonfrost.Items.LootItems;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class ItemUseJobTests : IDisposable
    {
        private const string Hoe = "9f30767cf9034d700cc35303a67b91a5";
        private const string WateringCan = "41ca9eba2afd7f7eb804a1dc73d8e936";
        private const string CarrotSeeds = "ffa9c8d95f8cad3cf4e2aba4e79a2f6b";
        private const string Pickaxe = "c4f1d2a7b9e03856a1d4c7e2f9b06a31";

        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets a fresh world, which
        /// Dispose tears down.
        /// </summary>
        private readonly ItemUseWorld _world = new ItemUseWorld();

        public void Dispose() => _world.Dispose();

        [Fact]
        public void SeedOnTilledWateredGroundGrowsThroughItsStagesAndHarvestDropsItsYields()
        {
            var tile = _world.TileAt(1, 0);
            Assert.True(_world.Use(_world.Equip(Hoe), tile));
            Assert.True(_world.Use(_world.Equip(WateringCan), tile));
            Assert.True(_world.Use(_world.Equip(CarrotSeeds), tile));
            // Five frames after planting, the plant exists but cannot be harvested yet.
            EngineLoop.Frames(5);
            Assert.False(Assert.IsType<Plant>(_world.TileAt(1, 0).Content).IsHarvestingAllowed);

            // 130 seconds of game time are enough for the plant to grow through its stages.
            _world.RunSeconds(130f);

            var ripe = Assert.IsType<Plant>(_world.TileAt(1, 0).Content);
            Assert.True(ripe.IsHarvestingAllowed);

            // Forget discards the task, and the 10 frames that follow let the harvest finish.
            ripe.Harvest(null).Forget();
            EngineLoop.Frames(10);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<LootItem>());
            Assert.Null(_world.TileAt(1, 0).Content);
        }

        [Fact]
        public void WateringAgainKeepsTheGroundWetForADayFromTheLastWatering()
        {
            var tile = _world.TileAt(2, 0);
            Assert.True(_world.Use(_world.Equip(Hoe), tile));
            var can = _world.Equip(WateringCan);
            Assert.True(_world.Use(can, tile));
            // The second watering comes 20 hours after the first. The check is 40 hours after the
            // first watering but only 20 after the second, so the ground is still wet only if
            // wetness counts from the last watering.
            SkipHours(20);
            Assert.True(_world.Use(can, tile));
            SkipHours(20);

            Assert.True(_world.Map.MapObjectHosts.StatusItems.Find("WetSoil(Clone)").gameObject.activeSelf);
        }

        /// <summary>
        /// Adds hours × 3600 to Seconds without moving Day forward, then runs 5 seconds so the game
        /// reacts to the new time.
        /// </summary>
        private void SkipHours(int hours)
        {
            GameTimestamp now = _world.World.Timestamp;
            _world.World.SetTimestamp(new GameTimestamp { Day = now.Day, Seconds = now.Seconds + hours * 3600f });
            _world.RunSeconds(5f);
        }

        [Fact]
        public void SeedsOnUntilledGroundAndThePickaxeOnBareGroundAreRefused()
        {
            var tile = _world.TileAt(3, 3);
            Assert.False(_world.Use(_world.Equip(CarrotSeeds), tile));
            Assert.False(_world.Use(_world.Equip(Pickaxe), tile));
            // Both refused uses leave the tile empty.
            Assert.Null(tile.Content);
        }

        [Fact]
        public void EachUsePublishesItsGameEvent()
        {
            var published = new System.Collections.Generic.List<object>();
            var bus = Moonfrost.Services.ServiceLocator.Active.Get<EventBus>();
            bus.Subscribe<GameEvent.ItemUsedEventArgs>(published.Add);
            bus.Subscribe<GameEvent.TagAppliedByToolEventArgs>(published.Add);
            bus.Subscribe<GameEvent.PlantPlantedEventArgs>(published.Add);
            var tile = _world.TileAt(6, 1);

            _world.Use(_world.Equip(Hoe), tile);
            _world.Use(_world.Equip(CarrotSeeds), tile);

            Assert.Contains(published, e => e is GameEvent.TagAppliedByToolEventArgs);
            Assert.Contains(published, e => e is GameEvent.PlantPlantedEventArgs);
            // Two accepted uses, the hoe and the seeds, give two ItemUsed events.
            Assert.Equal(2, published.FindAll(e => e is GameEvent.ItemUsedEventArgs).Count);
        }
    }
}
