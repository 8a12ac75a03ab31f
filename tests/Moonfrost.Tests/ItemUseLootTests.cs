using System.Collections.Generic;
using System.Linq;
using CALVAREN.Items.LootItems;
using Moonfrost.Items.LootItems;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("CALVAREN statics")]
    public class ItemUseLootTests
    {
        private static Dictionary<string, DropItemResult> RollWood(ItemRandomChoiceProcessor processor)
        {
            return processor.GetRandomChoice().Result.ToDictionary(r => r.Object);
        }

        private static ItemRandomChoiceProcessor WoodTable()
        {
            var table = new ItemDropTableData(new[] { new ItemWeightedCollectionOption(1, new List<DropItemElement> { new DropItemElement("wood", 1) }) });
            return new ItemRandomChoiceProcessor(new StorageItemLoader(), table);
        }

        [Fact]
        public void TwoFullExtraYieldChancesOnAnItemGiveTwoExtraDrops()
        {
            var processor = WoodTable();
            processor.AddExtraYieldDataCollection(new ItemExtraYieldDataCollection(new[] { new ItemExtraYieldData("gem", 1, 100) }));
            processor.AddExtraYieldDataCollection(new ItemExtraYieldDataCollection(new[] { new ItemExtraYieldData("gem", 1, 100) }));

            Assert.Equal(2, RollWood(processor)["gem"].Quantity);
        }

        [Fact]
        public void TwoFullExtraYieldChancesOnARarityGiveTwoExtraDrops()
        {
            var processor = WoodTable();
            processor.AddRarityExtraYieldData(new RarityExtraYieldDataCollection(new[] { new RarityExtraYieldData("Common", 1, 100), new RarityExtraYieldData("Common", 1, 100) }));

            Assert.Equal(2, RollWood(processor)["wood"].ExtraYieldQuantity);
        }
    }
}
