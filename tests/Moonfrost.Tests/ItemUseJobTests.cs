#if MOONFROST_ITEMUSE
// Kept out until BaseItem/EquippableItem/ClientItemAccessor, Plant, LootItemManager and the map (Space, TileTerrain) compile.
using System.Linq;
using System.Threading.Tasks;
using CALVAREN.Items.LootItems;
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Items;
using Moonfrost.Items.Components;
using Moonfrost.Items.LootItems;
using Moonfrost.Tags;
using Moonfrost.WorldMap;
using UnityEngine;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("CALVAREN statics")]
    public class ItemUseJobTests
    {
        private readonly ItemUseWorld _world = new ItemUseWorld();

        [Fact]
        public async Task HoeTillsAndWateringCanWatersWhileItsChargeDrops()
        {
            var tile = await _world.TileAt(0, 0);
            var hoe = await _world.Equip("hoe");
            var can = await _world.Equip("watering_can");

            Assert.True(new UseCommand(tile, hoe).Execute(_world.User));
            Assert.True(tile.PhysicalState.Tilled);

            var charge = can.GetItemComponent<WaterRefillComponent>();
            var before = charge.chargeData.CurrentCharge;
            Assert.True(new UseCommand(tile, can).Execute(_world.User));
            Assert.True(tile.PhysicalState.Wet);
            Assert.Equal(before - charge.chargeDropRate, charge.chargeData.CurrentCharge);
        }

        [Fact]
        public async Task SeedOnTilledGroundGrowsWhileWateredAndHarvestRollsItsYields()
        {
            var tile = await _world.TileAt(1, 0);
            await _world.Use("hoe", tile);
            await _world.Use("watering_can", tile);
            await _world.Use("turnip_seed", tile);

            var plant = (Plant)tile.Content;
            _world.RunHours(plant.GrowthTime);
            Assert.True(plant.IsHarvestingAllowed);

            await plant.Harvest(null);
            Assert.True(_world.Inventory.GetItemQuantityInInventory("turnip") > 0 || _world.Loot.Any());
        }

        [Fact]
        public async Task DamageToZeroDestroysTheItemAndDropsItsLoot()
        {
            var rock = await _world.Place("rock", 2, 0);
            await _world.Equip("pickaxe");
            for (var i = 0; i < 10 && rock != null; i++)
            {
                await _world.Use("pickaxe", rock);
            }

            Assert.True(rock == null || rock.IsDestructionScheduled);
            Assert.NotEmpty(_world.Loot);
        }

        [Fact]
        public async Task LootNearTheCharacterIsPickedUpIntoTheInventory()
        {
            await _world.LootManager.SpawnLootAround(_world.User.Position, new[] { new DropItemResult("stone", 2, 0) });
            _world.RunSeconds(2f);

            Assert.Empty(_world.Loot);
            Assert.Equal(2, _world.Inventory.GetItemQuantityInInventory("stone"));
        }
    }
}
#endif
