/*
 * Each test starts its own offline session as the Farmer and then plays through the player's input
 * actions. Move is held to walk, hotbar actions pick a slot, pointer positions on the ground plane
 * aim, and Use or Interact act on the target. Results are read from the objects under the loaded
 * map's hosts, from inventory checks by item id and from counts of EventBus events. Items the
 * session lacks are added with Give, and the tests that do so then use slot 5.
 */
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Object = UnityEngine.Object;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class PlayerUseTests : PlaySession
    {
        [Fact]
        public void TheMoveActionWalksTheCharacterAndUseWithTheHoeTillsThePointedTile()
        {
            StartSession();
            Vector3 start = Master.CharacterGameObject.transform.position;

            Walk(1f, 0f);
            // Holding Move toward x 1 for 30 frames must carry the character more than 0.1 units
            // away from where it spawned.
            Assert.True(Vector3.Distance(start, Master.CharacterGameObject.transform.position) > 0.1f);

            Perform("Player/Hotbar2", 1);
            UseOn(1f, 0f);

            // Using slot 2 on the tile at x 1, z 0 must leave a TilledSoil object under the status
            // item host.
            Assert.NotNull(Hosts.StatusItems.Find("TilledSoil(Clone)"));
        }

        [Fact]
        public void InteractHarvestsTheRipeCarrotAndItsLootIsPickedUpIntoTheInventory()
        {
            StartSession();
            int pickedUp = 0;
            // Counts pickups through the event bus. The harvest at x 1, z 1 must raise two of them
            // and leave two of the checked item in the inventory.
            ServiceLocator.Active.Get<EventBus>().Subscribe<GameEvent.ItemPickedUpEventArgs>(e => pickedUp++);

            InteractWith(1f, 1f);

            Assert.Equal(2, pickedUp);
            Assert.True(HasItem("fbe13719fd3abcd69c779141f9eb473e", 2));
        }

        [Fact]
        public void ThePickaxeBreaksTheRockAndItsStonesArePickedUp()
        {
            StartSession();
            Give("c4f1d2a7b9e03856a1d4c7e2f9b06a31");
            EngineLoop.Frames(2);
            int destroyed = 0;
            ServiceLocator.Active.Get<EventBus>().Subscribe<GameEvent.ItemDestroyedEventArgs>(e => destroyed++);

            Perform("Player/Hotbar5", 0);
            Point(0f, 1f);
            // Two uses, with 30 frames after each, must raise exactly one ItemDestroyed event.
            // Another 60 frames let the dropped items be picked up.
            for (int i = 0; i < 2; i++)
            {
                Perform("Player/Use", 30);
            }
            Assert.Equal(1, destroyed);
            EngineLoop.Frames(60);
            Assert.True(HasItem("a93e5f17c2b84d06e7f1a2c5b9d3e408", 2));

            Perform("Player/Hotbar6", 1);
            // Selecting slot 6 must make the same item id checked above the definition of the
            // active slot, so the picked-up stack lands right after the given tool in slot 5.
            Assert.Equal("a93e5f17c2b84d06e7f1a2c5b9d3e408", ServiceLocator.Active.Get<Moonfrost.Character.PlayerEquipmentService>().EquipmentMediator.EquipmentData.activeHotbarSlot.Definition.Id);
        }

        [Fact]
        public void TheHoeWearsOutWithEachUseAndBreaksAtZero()
        {
            StartSession();
            Walk(1f, 0f);
            Perform("Player/Hotbar2", 1);
            // With slot 2 selected, the hoe's durability data is reached through the scene's
            // wear-out component. The cast throws if that definition is of another type.
            var wearout = (CALVAREN.Items.Data.WearoutData)Object.FindObjectOfType<Moonfrost.Items.Components.WearoutComponent>().GetPropertyDefinition();
            int before = wearout.DurabilityLeft;

            UseOn(1f, 0f);
            Assert.Equal(before - 1, wearout.DurabilityLeft);

            // With one point left, the next use, on another tile, brings the durability to zero,
            // and the tool must then be gone from the inventory.
            wearout.DurabilityLeft = 1;
            UseOn(0f, 0f);
            Assert.False(HasItem("9f30767cf9034d700cc35303a67b91a5", 1));
        }

        [Fact]
        public void TheEmptyWateringCanIsRefilledAtTheWaterTile()
        {
            StartSession();
            Walk(1f, 1f);
            Perform("Player/Hotbar1", 1);
            var can = (CALVAREN.Items.Data.ChargeData)Object.FindObjectOfType<Moonfrost.Items.Components.WaterRefillComponent>().GetPropertyDefinition();
            // The can is emptied by hand. Used on the tile at x 3, z 0, it must come back to
            // FullCharge.
            can.CurrentCharge = 0;

            UseOn(3f, 0f);
            Assert.Equal(can.FullCharge, can.CurrentCharge);
        }

        [Fact]
        public void TheHarvestedBerryBushGoesBackToItsRegrowthStageAndRipensAgain()
        {
            StartSession();
            Transform items = Hosts.Items;
            Walk(1f, 1f);
            InteractWith(3f, 1f);
            Assert.NotNull(items.Find("BerryBush_Plant(Clone)"));
            Assert.Null(items.Find("BerryBushRipe_Plant(Clone)"));
            Assert.True(HasItem("7d789da3b02d4c5aa20fc1cc83319060", 2));

            // 1900 frames must be enough for the regrowth stage to turn ripe again. The second
            // harvest then brings the item count to 4.
            EngineLoop.Frames(1900);
            Assert.NotNull(items.Find("BerryBushRipe_Plant(Clone)"));

            InteractWith(3f, 1f);
            Assert.NotNull(items.Find("BerryBush_Plant(Clone)"));
            Assert.True(HasItem("7d789da3b02d4c5aa20fc1cc83319060", 4));
        }

        [Fact]
        public void TheChainsawBurnsABiofuelPerCutIsRefusedWithoutAndTheCutBushRespawns()
        {
            StartSession();
            Transform items = Hosts.Items;
            Give("6091aca8d41c483aa917138bc89cda53");
            Give("04fdb0e0de2a498fa6882dcee15934e0");
            Walk(1f, 1f);
            InteractWith(3f, 1f);
            Transform bush = items.Find("BerryBush_Plant(Clone)");

            Perform("Player/Hotbar5", 0);
            UseOn(3f, 1f);
            // bush == null uses Unity's overloaded equality, which is true for a destroyed object
            // even while the C# reference is still set. Assert.Null would not see this.
            Assert.True(bush == null);
            Transform respawned = items.Find("BerryBush_Plant(Clone)");
            Assert.NotNull(respawned);
            // The cut uses up the single unit of the second given item, so none of it remains.
            Assert.False(HasItem("04fdb0e0de2a498fa6882dcee15934e0", 1));

            // With none of that item left, a further Use must be refused, and the respawned bush
            // must still exist.
            Perform("Player/Use", 30);
            Assert.True(respawned != null);
        }

        [Fact]
        public void TheShovelFillsInTilledGroundButIsRefusedWhereSomethingGrows()
        {
            StartSession();
            Give("b0d5e2c7a41f4b6e9c38d1f07a2e5b94");
            Transform statusItems = Hosts.StatusItems;
            Perform("Player/Hotbar2", 0);
            UseOn(1f, 0f);
            UseOn(0f, 0f);
            Perform("Player/Hotbar3", 0);
            UseOn(1f, 0f);
            // Using slot 3 on the first tilled tile leaves both tilled tiles in place.
            Assert.Equal(2, Count(statusItems, "TilledSoil(Clone)"));

            Perform("Player/Hotbar5", 0);
            UseOn(1f, 0f);
            // The shovel is refused on the tile where slot 3's item went, but it fills in the
            // other tilled tile.
            Assert.Equal(2, Count(statusItems, "TilledSoil(Clone)"));
            UseOn(0f, 0f);
            Assert.Equal(1, Count(statusItems, "TilledSoil(Clone)"));
        }

        [Fact]
        public void TheSickleHarvestsTheTallGrassAndItsSeedsArePickedUp()
        {
            StartSession();
            Give("9c2f7e1ab4d84c56b0e3a9f1d62c7e05");
            Transform items = Hosts.Items;
            Walk(1f, 1f);
            Perform("Player/Hotbar5", 0);
            UseOn(4f, 0f);
            EngineLoop.Frames(30);

            Assert.Null(items.Find("TallGrass_Plant(Clone)"));
            Assert.True(HasItem("ffa9c8d95f8cad3cf4e2aba4e79a2f6b", 11));
        }

        /// <summary>
        /// Looked up on each access, so it follows the map loaded by the current session.
        /// </summary>
        private static MapObjectHosts Hosts => ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts;

        private static void UseOn(float x, float z)
        {
            Point(x, z);
            // Thirty frames let the action play out before its result is checked; Interact gets
            // 60.
            Perform("Player/Use", 30);
        }

        private static void InteractWith(float x, float z)
        {
            Point(x, z);
            Perform("Player/Interact", 60);
        }

        private static int Count(Transform parent, string name)
        {
            int count = 0;
            foreach (Transform child in parent)
            {
                count += child.name == name && child.gameObject.activeSelf ? 1 : 0;
            }
            return count;
        }

        private static void Walk(float x, float z)
        {
            InputAction move = InputAction.Find("Player/Move");
            Assert.True(move.Press(new Vector2(x, z)));
            EngineLoop.Frames(30);
            move.Release();
        }

        private static ClientItemAccessor Item(string itemId) => EngineLoop.Run(ServiceLocator.Active.Get<ItemDataService>().GetItemAccessor(itemId));

        private static void Give(string itemId)
        {
            var item = Item(itemId);
            ServiceLocator.Active.Get<PlayerProfile>().AutoInventory.GenerateItem(item, 1);
        }

        private static bool HasItem(string itemId, int quantity)
        {
            var item = Item(itemId);
            return ServiceLocator.Active.Get<PlayerProfile>().AutoInventory.CheckInventoryHasItem(item, quantity);
        }
    }
}
