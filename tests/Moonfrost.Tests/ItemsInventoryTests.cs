/*
 * Unit tests of inventory rules with item definitions built in memory, where a private loader
 * parses small JSON payloads into an ItemDataStorage and hands out accessors by id. They cover the
 * sell validator's quantity and free-slot checks, clamped hotbar scrolling with its selection
 * events, and AutoInventory routing a decoration to the build inventory and a tool to the tool
 * inventory. Inventories come from CalvarenInventoryTests.ToolInventory, which is given this
 * file's loader so the same ids resolve.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALVAREN.Items.Container;
using CALVAREN.Items.Data;
using CALVAREN.PlayerData;
using Moonfrost.PlayerData;
using Xunit;

namespace Moonfrost.Tests
{
    public class ItemsInventoryTests
    {
        private readonly ItemsLoader _loader = new ItemsLoader();

        /// <summary>
        /// Each call builds a tool inventory with the given slot count from this class's loader.
        /// </summary>
        private Task<Inventory> ToolInventory(int slotCount) => CalvarenInventoryTests.ToolInventory(_loader, slotCount);

        [Fact]
        public async Task SellingNeedsTheQuantityAndAFreeSlotForTheCurrency()
        {
            var inventory = await ToolInventory(1);
            var log = await _loader.GetItemAccessor("log");
            var currency = await _loader.GetItemAccessor("coin");
            inventory.GenerateItem(log, 5);
            ItemSlot slot = inventory.GetItemSlot(0);

            // In a one-slot inventory both checks would fail for 6 of 5 logs, and the quantity
            // state is the one reported.
            Assert.Equal(ItemSellValidationState.NotEnoughQuantityToSellInInventory, ItemSellingValidator.CheckSellValid(slot, 6, currency, inventory));
            // The slot the sold logs free is not counted: the currency needs a slot that is free now.
            Assert.Equal(ItemSellValidationState.NoSpaceInInventory, ItemSellingValidator.CheckSellValid(slot, 5, currency, inventory));

            // With a second, empty slot, the same sale of all 5 logs is valid.
            var roomy = await ToolInventory(2);
            roomy.GenerateItem(log, 5);
            Assert.Equal(ItemSellValidationState.Valid, ItemSellingValidator.CheckSellValid(roomy.GetItemSlot(0), 5, currency, roomy));
        }

        [Fact]
        public async Task HotbarScrollsWithinItsRangeAndReportsTheActiveSlot()
        {
            var inventory = await ToolInventory(5);
            inventory.GenerateItem(await _loader.GetItemAccessor("log"), 4);
            inventory.GenerateItem(await _loader.GetItemAccessor("hoe"), 1);
            // The hotbar spans indices 0 through 2, so Size is 3 and scrolling stops at either
            // end.
            var hotbar = new Hotbar(inventory, 0, 2);
            var changes = 0;
            hotbar.OnSelectionChanged += () => changes++;

            // Trace: 0 to 1 and 1 to 2 each raise a change, the third scroll right is clamped at 2
            // with no event, and the scroll left to 1 raises the third change counted below.
            hotbar.ScrollTo(Hotbar.Direction.Right);
            hotbar.ScrollTo(Hotbar.Direction.Right);
            hotbar.ScrollTo(Hotbar.Direction.Right);
            Assert.Equal(2, hotbar.CurrentIndex);
            // Only two stacks were generated, into indices 0 and 1, so index 2 is empty.
            Assert.True(hotbar.ActiveSlot.IsEmpty);

            hotbar.ScrollTo(Hotbar.Direction.Left);
            Assert.Equal("hoe", hotbar.ActiveSlot.Definition.Id);
            Assert.Equal(3, changes);
            Assert.Equal(3, hotbar.Size);
        }

        [Fact]
        public async Task AutoInventorySendsDecorationsToTheBuildInventory()
        {
            var loader = _loader;
            var tools = new Inventory(loader, new Inventory.InventoryConfig(true, false));
            var data = new InventoryData();
            data.ItemList.Add(new ItemSlotModel());
            // One ItemSlotModel gives the tools inventory a single slot; the build inventory gets
            // no data.
            await tools.RefreshData(data, loader);
            var build = new Inventory(loader, new Inventory.InventoryConfig(false, true));
            IInventoryProvider auto = new AutoInventory(tools, build);

            // The chair's definition carries a DecorationDefinition component and ends up in the
            // build inventory, while the hoe has none and ends up in the tools inventory.
            auto.GenerateItem(await loader.GetItemAccessor("chair"), 2);
            auto.GenerateItem(await loader.GetItemAccessor("hoe"), 1);

            Assert.Equal(new[] { "hoe" }, tools.Content.Where(s => !s.IsEmpty).Select(s => s.Definition.Id));
            Assert.Equal(new[] { "chair" }, build.Content.Where(s => !s.IsEmpty).Select(s => s.Definition.Id));
            // The combined provider's has-item check finds the 2 chairs even though they are held
            // in the build inventory.
            Assert.True(auto.CheckInventoryHasItem(await loader.GetItemAccessor("chair"), 2));
        }

        /// <summary>
        /// Loader backed by an ItemDataStorage parsed once from the payloads below; each accessor
        /// wraps the stored definition for the requested id.
        /// </summary>
        private class ItemsLoader : IItemAccessorLoader<ItemAccessor>
        {
            private readonly ItemDataStorage _storage = new ItemDataStorage(Payloads());

            private static Dictionary<ItemDataStorage.StorageType, string> Payloads()
            {
                var payloads = new Dictionary<ItemDataStorage.StorageType, string>();
                // Every storage type first gets an empty item list, so each StorageType has a
                // payload; four types are then overwritten with one item each.
                foreach (ItemDataStorage.StorageType type in System.Enum.GetValues(typeof(ItemDataStorage.StorageType)))
                {
                    payloads[type] = "{\"items\":[]}";
                }

                // The chair stacks to 5 and carries a DecorationDefinition with an empty body.
                payloads[ItemDataStorage.StorageType.Furniture] = @"{""items"":[{""id"":""chair"",""prefabName"":""Chair"",""isStackable"":true,""maxStackSize"":5,""allTags"":[],
                    ""additionalData"":[{""typeName"":""CALVAREN.Items.Data.DecorationDefinition"",""key"":""DecorationDefinitionComponent"",""body"":""{}""}]}]}";
                // The log stacks to 10, and its EconomicsDefinition body, an escaped JSON string
                // inside the JSON, gives it a sell value of 3.
                payloads[ItemDataStorage.StorageType.Resource] = @"{""items"":[{""id"":""log"",""prefabName"":""Log"",""isStackable"":true,""maxStackSize"":10,""allTags"":[],
                    ""additionalData"":[{""typeName"":""CALVAREN.Items.Data.EconomicsDefinition"",""key"":""EconomicsDefinitionComponent"",""body"":""{\""ItemSellValue\"":3}""}]}]}";
                // The coin is the currency in the sell test and has no additional data.
                payloads[ItemDataStorage.StorageType.Misc] = @"{""items"":[{""id"":""coin"",""prefabName"":""Coin"",""isStackable"":true,""maxStackSize"":999999,""allTags"":[],""additionalData"":[]}]}";
                // The hoe does not stack, so it takes a whole slot.
                payloads[ItemDataStorage.StorageType.Tool] = @"{""items"":[{""id"":""hoe"",""prefabName"":""Hoe"",""isStackable"":false,""maxStackSize"":1,""allTags"":[],""additionalData"":[]}]}";
                return payloads;
            }

            public Cysharp.Threading.Tasks.UniTask<ItemAccessor> GetItemAccessor(string itemId)
            {
                var definition = _storage.GetItem(itemId);
                // A null definition from storage gives a completed task carrying null instead of
                // an accessor.
                return Cysharp.Threading.Tasks.UniTask.FromResult(definition == null ? null : new ItemAccessor(definition));
            }

            public Cysharp.Threading.Tasks.UniTask<ItemAccessor[]> GetAllItems()
            {
                // Always yields an empty array, so no test here depends on listing items.
                return Cysharp.Threading.Tasks.UniTask.FromResult(new ItemAccessor[0]);
            }
        }
    }
}
