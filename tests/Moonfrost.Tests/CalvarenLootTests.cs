/*
 * Tests for the weighted loot roller. Each test builds a drop table from weighted options that
 * each hold one item and quantity, then wraps it in a processor whose item loader reads the small
 * test catalogue. It optionally adds extra-yield, rarity and multiplier data, rolls once and
 * checks the results by item id. The last test checks that the static seeded random repeats its
 * draws. Sharing the "CALVAREN statics" collection keeps these tests from running in parallel with
 * other tests in that collection.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Items.LootItems;
using CALVAREN.RandomChoice;
using CALVAREN.RandomChoice.Data;
using Moonfrost.Items.LootItems;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("CALVAREN statics")]
    public class CalvarenLootTests
    {
        /// <summary>
        /// Each tuple becomes one weighted option whose drop list holds exactly one element of that
        /// item and quantity.
        /// </summary>
        private static ItemRandomChoiceProcessor Processor(params (int weight, string itemId, int quantity)[] options)
        {
            var table = new ItemDropTableData(options
                .Select(o => new ItemWeightedCollectionOption(o.weight, new List<DropItemElement> { new DropItemElement(o.itemId, o.quantity) }))
                .ToArray());
            return new ItemRandomChoiceProcessor(new StorageItemLoader(), table);
        }

        private static Dictionary<string, DropItemResult> Roll(ItemRandomChoiceProcessor processor)
        {
            // The result is keyed by item id, so ToDictionary would throw if one roll gave the
            // same item twice.
            return processor.GetRandomChoice().Result.ToDictionary(r => r.Object);
        }

        [Fact]
        public void RollsDropTableWithExtraYieldsAndMultiplier()
        {
            var processor = Processor((1, "wood", 2));
            processor.AddExtraYieldDataCollection(new ItemExtraYieldDataCollection(new[] { new ItemExtraYieldData("gem", 1, 100) }));
            processor.AddRarityExtraYieldData(new RarityExtraYieldDataCollection(new[] { new RarityExtraYieldData("Common", 1, 100) }));
            processor.AddDropMultiplierCollection(new YieldQuantityMultiplierData(2));

            var drops = Roll(processor);

            // The listed quantity of wood, 2, is expected to be doubled by the multiplier of 2,
            // giving 4.
            Assert.Equal(4, drops["wood"].Quantity);
            Assert.Equal(1, drops["wood"].ExtraYieldQuantity);
            Assert.Equal(2, drops["gem"].Quantity);
        }

        [Fact]
        public void ExtraYieldChanceAboveHundredGivesOneDropPerHundred()
        {
            var processor = Processor((1, "wood", 1));
            processor.AddExtraYieldDataCollection(new ItemExtraYieldDataCollection(new[] { new ItemExtraYieldData("gem", 1, 200) }));

            // A chance of 200 is expected to give two drops of the one gem, one for each full 100.
            Assert.Equal(2, Roll(processor)["gem"].Quantity);
        }

        [Fact]
        public void ZeroWeightMultiplierRulesOutTheOptionsHoldingThatItem()
        {
            var processor = Processor((1, "wood", 1), (1, "axe", 1));
            // The second and third arguments are 0 for axe, which the test expects to remove the
            // axe option from the draw.
            processor.AddExtraYieldDataCollection(new ItemExtraYieldDataCollection(new[] { new ItemExtraYieldData("axe", 0, 0) }));

            Assert.Equal(new[] { "wood" }, Roll(processor).Keys);
        }

        [Fact]
        public void TableWithoutWeightDropsNothing()
        {
            // The only option has weight 0, and rolling it is expected to give an empty result
            // rather than fail.
            Assert.Empty(Roll(Processor((0, "wood", 1))));
        }

        [Fact]
        public void SeededRandomRepeatsItsSequenceForASeed()
        {
            // Reseeding with the same value before each run of five draws in [0, 1000) must give
            // the same five numbers both times.
            SeededRandom.InitDefaultSeed(1234);
            var first = Enumerable.Range(0, 5).Select(_ => SeededRandom.GetRange(0, 1000)).ToArray();
            SeededRandom.InitDefaultSeed(1234);
            var second = Enumerable.Range(0, 5).Select(_ => SeededRandom.GetRange(0, 1000)).ToArray();

            Assert.Equal(first, second);
        }
    }
}
