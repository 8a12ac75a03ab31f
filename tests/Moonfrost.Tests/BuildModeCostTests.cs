/*
 * Traces a wood count through the wall-skin build costs: calculation, validation, consumption and
 * refund against a two-slot tool inventory. Skin builds each WallSkin in memory, and
 * BuildModeWallSkinCostCalculator sums skin costs by quantity. BuildModeCostValidator checks,
 * consumes and refunds those totals in the inventory.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CALVAREN.Items.Container;
using CALVAREN.PlayerData;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Editing;
using UnityEngine;
using Xunit;

namespace Moonfrost.Tests
{
    public class BuildModeCostTests
    {
        private readonly StorageItemLoader _loader = new StorageItemLoader();

        /// <summary>
        /// Fills the skin's serialized fields from JSON, giving it an id and a single wood cost.
        /// </summary>
        private static WallSkin Skin(string id, int woodCost)
        {
            var skin = ScriptableObject.CreateInstance<WallSkin>();
            JsonUtility.FromJsonOverwrite("{\"_skinId\":\"" + id + "\",\"_buildCost\":[{\"_itemId\":\"wood\",\"_cost\":" + woodCost + "}]}", skin);
            return skin;
        }

        [Fact]
        public async Task WallSkinCostsAreCheckedConsumedAndRefundedAgainstTheInventory()
        {
            var inventory = new Inventory(_loader, new Inventory.InventoryConfig(true, false));
            var data = new InventoryData();
            data.ItemList.Add(new ItemSlotModel());
            data.ItemList.Add(new ItemSlotModel());
            await inventory.RefreshData(data, _loader);
            inventory.GenerateItem(await _loader.GetItemAccessor("wood"), 5);

            var brick = Skin("brick", 2);
            var calculator = new BuildModeWallSkinCostCalculator(null);
            calculator.ChangeWallSkinQuantity(brick, 3);
            calculator.ChangeWallSkinQuantity(Skin("plank", 1), 2);
            // 3 bricks × 2 + 2 planks × 1 = 8 wood, summed into one entry per item.
            Assert.Equal(new Dictionary<string, int> { ["wood"] = 8 }, calculator.GetTotalCosts());

            var costs = calculator.GetTotalCosts();
            // The inventory holds 5 wood against a cost of 8.
            Assert.Equal(BuildModeCostValidator.ValidationState.InsufficientResources, BuildModeCostValidator.ValidateBuildCost(costs, inventory));

            inventory.GenerateItem(await _loader.GetItemAccessor("wood"), 5);
            Assert.Equal(BuildModeCostValidator.ValidationState.Valid, BuildModeCostValidator.ValidateBuildCost(costs, inventory));
            BuildModeCostValidator.ConsumeCost(costs, inventory);
            // 10 − 8 = 2 left.
            Assert.Equal(2, inventory.GetItemQuantityInInventory("wood"));

            // Demolishing the three brick walls built this session gives their cost back.
            await BuildModeCostValidator.GenerateRefund(brick.BuildCost.ToArray(), 3, inventory);
            // 2 + 3 × 2 = 8.
            Assert.Equal(8, inventory.GetItemQuantityInInventory("wood"));

            calculator.ChangeWallSkinQuantity(brick, -3);
            // Removing the three bricks takes off their 6, leaving the planks' 2.
            Assert.Equal(new Dictionary<string, int> { ["wood"] = 2 }, calculator.GetTotalCosts());
        }
    }
}
