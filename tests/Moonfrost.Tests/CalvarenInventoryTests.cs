/*
 * Exercises Inventory stacking, consumption, space checks and JSON round trips, with items served
 * by StorageItemLoader. ToolInventory builds a fixed inventory of empty slots through RefreshData.
 * Slots flattens the content into (id, quantity) pairs, null for an empty slot, so whole layouts
 * can be compared at once.
 */
using System.Linq;
using System.Threading.Tasks;
using CALVAREN.Items.Container;
using CALVAREN.Items.Data;
using CALVAREN.PlayerData;
using Newtonsoft.Json;
using Xunit;

namespace Moonfrost.Tests
{
    public class CalvarenInventoryTests
    {
        private readonly StorageItemLoader _loader = new StorageItemLoader();

        private Task<Inventory> ToolInventory(int slotCount) => ToolInventory(_loader, slotCount);

        /// <summary>
        /// Internal, so other tests can build the same fixed-slot inventory with their own loader.
        /// </summary>
        internal static async Task<Inventory> ToolInventory(IItemAccessorLoader<ItemAccessor> loader, int slotCount)
        {
            var inventory = new Inventory(loader, new Inventory.InventoryConfig(true, false));
            var data = new InventoryData();
            for (int i = 0; i < slotCount; i++)
            {
                data.ItemList.Add(new ItemSlotModel());
            }

            await inventory.RefreshData(data, loader);
            return inventory;
        }

        private static (string, int)[] Slots(Inventory inventory)
        {
            return inventory.Content.Select(s => (s.IsEmpty ? null : s.Definition.Id, s.Quantity)).ToArray();
        }

        [Fact]
        public async Task StacksConsumesChecksSpaceAndRoundTripsThroughItsModel()
        {
            var inventory = await ToolInventory(3);
            var wood = await _loader.GetItemAccessor("wood");
            var axe = await _loader.GetItemAccessor("axe");

            Assert.True(inventory.HasSpaceForItem(wood, 30));
            inventory.GenerateItem(wood, 15);
            inventory.GenerateItem(wood, 3);
            // Wood stacks to 10: 15 fills one slot and puts 5 in the next, and 3 more tops that
            // one up to 8.
            Assert.Equal(new (string, int)[] { ("wood", 10), ("wood", 8), (null, 0) }, Slots(inventory));
            // Only one slot is empty, and 2 axes do not fit.
            Assert.False(inventory.HasSpaceForItem(axe, 2));
            // 12 wood fits: 2 in the second stack and 10 in the empty slot.
            Assert.True(inventory.HasSpaceForItem(wood, 12));

            inventory.ConsumeItem("wood", 12);
            // 12 is taken as all 10 of the first slot and 2 of the second, emptying the first.
            Assert.Equal(new (string, int)[] { (null, 0), ("wood", 6), (null, 0) }, Slots(inventory));
            Assert.True(inventory.CheckInventoryHasItem(wood, 6));
            Assert.False(inventory.CheckInventoryHasItem(wood, 7));

            var reloaded = new Inventory(_loader, new Inventory.InventoryConfig(true, false));
            // Serialized to JSON, read back as InventoryData and loaded into a new inventory,
            // which must match slot for slot.
            await reloaded.RefreshData(JsonConvert.DeserializeObject<InventoryData>(inventory.SerializeJSON()), _loader);
            Assert.Equal(Slots(inventory), Slots(reloaded));
        }

        [Fact]
        public async Task StackSizeZeroMeansNoLimit()
        {
            var inventory = await ToolInventory(1);
            var gem = await _loader.GetItemAccessor("gem");

            inventory.GenerateItem(gem, 500);
            inventory.GenerateItem(gem, 500);

            // Gem stacks without limit: 1000 in one slot.
            Assert.Equal(new (string, int)[] { ("gem", 1000) }, Slots(inventory));
        }

        [Fact]
        public async Task InventoryWithoutEmptySlotsGrowsAndDropsSlots()
        {
            // This config starts with no slots; the inventory adds them as items arrive.
            var inventory = new Inventory(_loader, new Inventory.InventoryConfig(false, true));
            var wood = await _loader.GetItemAccessor("wood");

            inventory.GenerateItem(wood, 25);
            inventory.ConsumeItem(wood, 12);

            // With stacks of 10, 25 makes 10, 10 and 5. Consuming 12 empties the first slot and
            // takes 2 from the second, and the emptied slot is dropped.
            Assert.Equal(new (string, int)[] { ("wood", 8), ("wood", 5) }, Slots(inventory));
            // No fixed slot count caps the space.
            Assert.True(inventory.HasSpaceForItem(wood, 1000));
        }
    }
}
