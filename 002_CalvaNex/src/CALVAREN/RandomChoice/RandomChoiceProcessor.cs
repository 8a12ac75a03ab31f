/*
 * Draws one weighted option from a choice table and turns its elements into result objects through
 * the subclass's GetResultData. Before a draw, callers may add extra-yield collections, which are
 * merged per item, and quantity multipliers, which are kept in a list. GetRandomChoice then runs a
 * fixed sequence: scale option weights by item multipliers, draw an option, add bonus items from
 * extra-yield chances, scale quantities by the summed multiplier, copy to an array and log.
 * Results are keyed by item id in a dictionary until the final array is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALVAREN.RandomChoice.Data;
using UnityEngine;

namespace CALVAREN.RandomChoice
{

    /// <summary>
    /// Base class that pick a random element from a Weight based collection.
    /// Also manage "extra yield" data. Specifics of extra yield data handling are left to concrete implementations.
    /// </summary>
    /// <typeparam name="TWeightedCollection">Concrete weighted collection type.</typeparam>
    /// <typeparam name="TObjectData">Concrete weighted collection element type.</typeparam>
    /// <typeparam name="TObjectResultData">Concrete result element type.</typeparam>
    /// <typeparam name="TExtraYieldData">Concrete extra yield data type.</typeparam>
    public abstract class RandomChoiceProcessor<TWeightedCollection, TObjectData, TObjectResultData,TExtraYieldData>
        where TWeightedCollection : WeightedCollectionOption<TWeightedCollection, TObjectData>
        where TObjectData : class, IWeightedOptionElement<TObjectData>
        where TObjectResultData: class, IRandomChoiceResultElement
        where TExtraYieldData : IExtraYieldData
    {
        /// <summary>
        /// This collection is shared with the caller; GetRandomChoice reads and rewrites Weight on
        /// its options.
        /// </summary>
        private readonly RandomChoiceCollection<TWeightedCollection, TObjectData> _randomChoiceCollection;
        /// <summary>
        /// Holds one merged entry per item id, each a clone owned by this processor.
        /// </summary>
        private readonly Dictionary<string, IExtraYieldData> _extraYieldDataList;
        private readonly List<YieldQuantityMultiplierData> _multiplierDataCollection;
        
        protected RandomChoiceProcessor(RandomChoiceCollection<TWeightedCollection, TObjectData> randomChoiceCollection)
        {
            _randomChoiceCollection = randomChoiceCollection;
            _extraYieldDataList = new Dictionary<string, IExtraYieldData>();
            _multiplierDataCollection = new List<YieldQuantityMultiplierData>();
        }

        /// <summary>
        /// Builds a result for an item id and quantity; returning null leaves that item out of the
        /// results.
        /// </summary>
        protected abstract TObjectResultData GetResultData(string element, int quantity);

        public void AddExtraYieldDataCollection(ExtraYieldDataCollection<TExtraYieldData> extraYieldDataCollection)
        {
            if (extraYieldDataCollection == null || extraYieldDataCollection.ExtraYieldArray == null)
            {
                return;
            }

            foreach (var extraYieldData in extraYieldDataCollection.ExtraYieldArray)
            {
                IExtraYieldData data = extraYieldData;
                // Only the first entry for an id is cloned. Later entries are merged into that
                // clone through Add, so the caller's objects are not changed.
                if (_extraYieldDataList.TryGetValue(data.Object, out var value))
                {
                    value.Add(data);
                }
                else
                {
                    _extraYieldDataList.Add(data.Object, data.Clone());
                }
            }
        }
        
        public void AddDropMultiplierCollection(YieldQuantityMultiplierData multiplierDataCollection)
        {
            _multiplierDataCollection.Add(multiplierDataCollection);
        }
        
        public RandomChoiceResult<TObjectResultData> GetRandomChoice()
        {
            if (_randomChoiceCollection?.ChoiceTable == null)
            {               
                // Returns null when there is no collection or table. When no option is drawn, an
                // empty result comes back instead.
                return null;
            }

            var choiceTable = _randomChoiceCollection.ChoiceTable;
            
            // Weights are scaled before the draw, so item multipliers change which option wins.
            // The new values are written into the stored options, not into a copy.
            AddExtraYieldData(choiceTable);
            
            var randomSelection = GetRandomSelection(choiceTable);
            
            // This runs after the draw so bonus items can be attached to items already drawn or
            // added as new entries.
            AddExtraYieldChanceDrops(randomSelection);
            
            // This runs after extra yield, so bonus items added as new entries are scaled too.
            // ExtraYieldQuantity on items that were already drawn is not scaled.
            ApplyDropMultiplier(randomSelection);
            
            var resultsArray = GetResultsArray(randomSelection);

            LogResults(_randomChoiceCollection.ChoiceTable, choiceTable, resultsArray);
            
            return new RandomChoiceResult<TObjectResultData>(resultsArray);
        }
        
        private Dictionary<string, TObjectResultData> GetRandomSelection(TWeightedCollection[] choiceTable)
        {
            // Get total weight
            var totalWeight = 0f;
            foreach (var weightedCollection in choiceTable)
            {
                totalWeight += weightedCollection.Weight;
            }
            
            // Do we have non zero element?
            if (totalWeight > 0)
            {
                var randomValue = SeededRandom.GetNext();
                var totalValue = 0f;
                // Cumulative walk over normalized weights. For example, weights 2, 0 and 6 give a
                // total of 8; the zero option is skipped and the thresholds are 0.25 and 1.0, so a
                // draw of 0.3 selects the third option.
                foreach (var weightedCollection in choiceTable)
                {
                    var weight = weightedCollection.Weight;
                    if (weight < 0)
                    {
                        Logger.LogError("Negative element weight in a weighted option collection");
                    }
                    // This element is not blank
                    if (weight > 0)
                    {
                        totalValue += weight / totalWeight;
                        if (totalValue > randomValue)
                        {
                            return GetResults(weightedCollection.Elements);
                        }
                    }
                }
            }

            // Reached when the total weight is zero or negative, or when rounding leaves every
            // threshold at or below the draw.
            return new Dictionary<string, TObjectResultData>();
        }
        
        protected virtual void AddExtraYieldData(TWeightedCollection[] options)
        {
            // Go over elements and add "extra yield" data. I.e. change the weight of a collection if it contains an object found in a "yield weight modifier" data list.
            foreach (var optionElement in options)
            {
                foreach (var element in optionElement.Elements)
                {
                    // An option holding two items with yield data gets both multipliers applied to
                    // its weight.
                    if (_extraYieldDataList.TryGetValue(element.Object, out var extraDropChanceData))
                    {
                        AddExtraYieldWeight(extraDropChanceData, optionElement);
                    }
                }
            }
        }

        protected static void AddExtraYieldWeight(IExtraYieldData extraDropChanceData, TWeightedCollection optionElement)
        {
            var weightMultiplier = extraDropChanceData.WeightMultiplier;
            // The result is rounded to the nearest integer. Weight 10 with multiplier 1.3 becomes
            // 13, while weight 1 with multiplier 0.4 becomes 0, and that option can no longer be
            // drawn.
            var weightedWeight = optionElement.Weight * weightMultiplier;
            optionElement.Weight = Mathf.RoundToInt(weightedWeight);
        }

        protected virtual void AddExtraYieldChanceDrops(Dictionary<string, TObjectResultData> result)
        {
            // Go over "extra yield" data and add them to drops.
            foreach (var extraYieldData in _extraYieldDataList.Values)
            {
                AddExtraYieldToResult(extraYieldData, result);
            }
        }

        protected void AddExtraYieldToResult(IExtraYieldData extraYieldData, Dictionary<string, TObjectResultData> result)
        {
            var extraYieldQuantity = CalculateExtraYield(extraYieldData);
            if (extraYieldQuantity > 0)
            {
                // An item already in the results gets its bonus in ExtraYieldQuantity, replacing
                // any earlier value. A new item gets the bonus as its Quantity.
                if (result.TryGetValue(extraYieldData.Object, out var dropData))
                {
                    dropData.ExtraYieldQuantity = extraYieldQuantity;
                }
                else
                {
                    var resultElement = GetResultData(extraYieldData.Object, extraYieldQuantity);
                    if (resultElement != null)
                    {
                        result.Add(resultElement.Object, resultElement);
                    }
                }
            }
        }
        
        protected void ApplyDropMultiplier(Dictionary<string, TObjectResultData> result)
        {
            var dropMultiplier = 1.0f;
            
            foreach (var multiplierData in _multiplierDataCollection)
            {
                // With no entries the multiplier stays 1 and quantities are unchanged, but each
                // result still consumes one draw from the default stream.
                dropMultiplier += multiplierData.DropMultiplier - 1;
            }
            
            foreach (var resultElement in result.Values)
            {
                var dropQuantity = resultElement.Quantity * dropMultiplier;
                var fraction = dropQuantity - Math.Floor(dropQuantity);
                // Probabilistic rounding. For example, quantity 3 at multiplier 1.5 gives 4.5, so
                // a draw above 0.5 yields 4 and any other draw yields 5, averaging 4.5.
                resultElement.Quantity = SeededRandom.GetNext() > fraction ? Mathf.FloorToInt(dropQuantity) : Mathf.CeilToInt(dropQuantity);
            }
        }

        
        private static int CalculateExtraYield(IExtraYieldData extraDropChanceData)
        {
            // Calculate extra yield
            var resultingQuantity = 0;
            var dropChance = extraDropChanceData.ExtraYieldChance;
            // Each full 100 above 100 adds one guaranteed copy, and the remainder is a chance. For
            // example, 250 gives 2 copies plus a 50% roll for a third.
            while (dropChance > 100)
            {
                resultingQuantity++;
                dropChance -= 100;
            }

            // A chance of 0 or less skips the roll and adds nothing.
            if (dropChance > 0 && SeededRandom.GetNext() < dropChance / 100)
            {
                resultingQuantity++;
            }

            return resultingQuantity;
        }

        private Dictionary<string, TObjectResultData> GetResults(List<TObjectData> objectDataList)
        {
            var results = new Dictionary<string, TObjectResultData>();
            foreach (var optionElement in objectDataList)
            {
                var resultElement = GetResultData(optionElement.Object, optionElement.Quantity);
                if (resultElement != null)
                {
                    // Keys are item ids, so two elements with the same id in one option make
                    // Dictionary.Add throw ArgumentException.
                    results.Add(resultElement.Object, resultElement);
                }
            }

            return results;
        }
        
        private TObjectResultData[] GetResultsArray(Dictionary<string, TObjectResultData> randomSelection)
        {
            // The array order follows the dictionary's enumeration order.
            var resultsArray = new TObjectResultData[randomSelection.Count];
            var i = 0;
            foreach (var data in randomSelection.Values)
            {
                resultsArray[i++] = data;
            }

            return resultsArray;
        }
        
        private void LogResults(TWeightedCollection[] originalChoiceTable, TWeightedCollection[] modifiedChoiceTable, TObjectResultData[] resultsArray)
        {
            // Builds one multi-line message so the whole draw is logged in a single Logger.Log
            // call.
            var debugInfo = new StringBuilder();
            debugInfo.AppendLine("[CALRIRO][RandomChoiceProcessor] Random Choice");           
            debugInfo.AppendLine("Results");
            foreach (var resultElement in resultsArray)
            {
                debugInfo.AppendLine("\t" + resultElement.Quantity + "x - " + resultElement.Object);
            }
            debugInfo.AppendLine();
            debugInfo.AppendLine("Original Choice Table:");
            LogChoiceTable(originalChoiceTable, debugInfo);
            debugInfo.AppendLine();
            LogExtraYieldTable(debugInfo);
            debugInfo.AppendLine("Modified Choice Table:");
            LogChoiceTable(modifiedChoiceTable, debugInfo);
            Logger.Log(debugInfo.ToString());
        }

        private void LogChoiceTable(TWeightedCollection[] originalChoiceTable, StringBuilder log)
        {
            for (var i = 0; i < originalChoiceTable.Length; i++)
            {
                var weightedCollection = originalChoiceTable[i];
                log.AppendLine($"Drop #{i} - Weight: {weightedCollection.Weight}:");
                foreach (var element in weightedCollection.Elements)
                {
                    log.AppendLine("\t" + element.Quantity + "x - " + element.Object);
                }
            }
        }
        
        protected virtual void LogExtraYieldTable(StringBuilder log)
        {
            // Writes nothing when no yield entries have been added.
            if (_extraYieldDataList != null && _extraYieldDataList.Count > 0)
            {
                log.AppendLine("Yield Modifiers:");
                foreach (var extraYieldData in _extraYieldDataList.Values)
                {
                    log.AppendLine("\t" + extraYieldData.Object + " - WeightMultiplier: " + extraYieldData.WeightMultiplier + " - Extra Yield Chance: " + extraYieldData.ExtraYieldChance);
                }
                log.AppendLine();
            }
        }
    }
}
