/*
 * Rolls item drops from a drop table using the base weighted-choice processor and layers
 * rarity-based extra yield on top. AddRarityExtraYieldData registers rarity modifiers and merges
 * them per rarity key. During rolling, the two extra-yield overrides look up each element's or
 * result's item definition and read its rarity. When a modifier exists for that rarity, they add
 * its weight to the option, or add an extra-yield chance entry to the result. GetResultData turns
 * a rolled id and quantity into a result, or into nothing for the empty choice.
 */
using CALVAREN.Items.Data;
using CALVAREN.Items.LootItems;
using CALVAREN.RandomChoice;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Moonfrost.Items.LootItems
{
    public class ItemRandomChoiceProcessor : RandomChoiceProcessor<ItemWeightedCollectionOption, DropItemElement, DropItemResult, ItemExtraYieldData>
    {
        IItemDefinitionLoader _itemDefinitionLoader;
        /// <summary>
        /// Rarity modifiers keyed by rarity id. The first entry for a key is stored via
        /// CloneRarity, and later entries for the same key are merged into that stored object with
        /// Add.
        /// </summary>
        private readonly Dictionary<string, RarityExtraYieldData> _rarityExtraYieldData = new Dictionary<string, RarityExtraYieldData>();

        public ItemRandomChoiceProcessor(IItemDefinitionLoader itemDefinitionLoader, ItemDropTableData randomChoiceCollection)
            : base(randomChoiceCollection)
        {
            _itemDefinitionLoader = itemDefinitionLoader;
        }

        /// <summary>
        /// Call to add optional rarity extra yield data.
        /// This modifies extra yield weights, or add to guaranteed drops
        /// based on a random roll of drop item rarity.
        /// </summary>
        /// <param name="rarityExtraYieldDataCollection">Defined collection of rarity extra yield data</param>
        public void AddRarityExtraYieldData(RarityExtraYieldDataCollection rarityExtraYieldDataCollection)
        {
            if (rarityExtraYieldDataCollection == null || rarityExtraYieldDataCollection.ExtraYieldArray == null)
            {
                return;
            }

            foreach (var rarityExtraYieldData in rarityExtraYieldDataCollection.ExtraYieldArray)
            {
                // Duplicate rarities, whether within one array or across calls, merge into one
                // entry instead of making Dictionary.Add throw.
                if (_rarityExtraYieldData.TryGetValue(rarityExtraYieldData.Object, out var existingData))
                {
                    existingData.Add(rarityExtraYieldData);
                }
                else
                {
                    _rarityExtraYieldData.Add(rarityExtraYieldData.Object, rarityExtraYieldData.CloneRarity());
                }
            }
        }

        protected override void AddExtraYieldData(ItemWeightedCollectionOption[] options)
        {
            base.AddExtraYieldData(options);

            foreach (var option in options)
            {
                foreach (var element in option.Elements)
                {
                    // The weight is added once per matching element, so an option holding two
                    // elements of a modified rarity receives that rarity's modifier twice.
                    var itemId = element.Object;
                    // Every element's item id must resolve to a definition here, because its
                    // Rarity is read without a null check.
                    var item = _itemDefinitionLoader.GetItemDefinition(itemId);
                    var rarity = item.Rarity;

                    if (_rarityExtraYieldData.TryGetValue(rarity, out var extraYield))
                    {
                        AddExtraYieldWeight(extraYield, option);
                    }
                }
            }
        }

        protected override void AddExtraYieldChanceDrops(Dictionary<string, DropItemResult> result)
        {
            base.AddExtraYieldChanceDrops(result);

            // Iterating a snapshot of the values lets AddExtraYieldToResult change the dictionary
            // without breaking this loop.
            foreach (var resultObj in result.Values.ToArray())
            {
                var itemId = resultObj.Object;
                var item = _itemDefinitionLoader.GetItemDefinition(itemId);
                var rarity = item.Rarity;

                if (_rarityExtraYieldData.TryGetValue(rarity, out var extraYield))
                {
                    // The extra-yield entry targets the same item id as the rolled result and
                    // carries its rarity's weight multiplier and extra-yield chance.
                    var extraDrop = new ItemExtraYieldData(itemId, extraYield.WeightMultiplier, extraYield.ExtraYieldChance);
                    AddExtraYieldToResult(extraDrop, result);
                }
            }
        }

        protected override DropItemResult GetResultData(string objectId, int quantity)
        {
            // The literal None id and any quantity of zero or less produce no result object, so a
            // roll of 0 of any item returns null.
            if (objectId == "None") return null;
            if (quantity <= 0) return null;

            return new DropItemResult(objectId, quantity, 0);
        }

        protected override void LogExtraYieldTable(StringBuilder log)
        {
            base.LogExtraYieldTable(log);
            // The rarity section is appended after the base table and only when at least one
            // modifier was registered, followed by a blank line.
            if (_rarityExtraYieldData != null && _rarityExtraYieldData.Count > 0)
            {
                log.AppendLine("Rarity Yield Modifiers:");
                foreach (var rarityWeight in _rarityExtraYieldData.Values)
                {
                    log.AppendLine($"\t{rarityWeight.Object} - WeightMultiplier: {rarityWeight.WeightMultiplier} - Extra Yield Chance: {rarityWeight.ExtraYieldChance}");
                }
                log.AppendLine();
            }
        }
    }
}
