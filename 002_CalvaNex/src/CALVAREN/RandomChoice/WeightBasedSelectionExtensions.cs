using System.Collections.Generic;
using CALVAREN.RandomChoice.Data;
using CALVAREN.Serialisation;

namespace CALVAREN.RandomChoice
{
    public static class WeightBasedSelectionExtensions
    {
        /// <summary>
        /// Pick a random item from a weight based collection 
        /// </summary>
        /// <param name="collection">Collection of weights</param>
        /// <returns>An object of type TCollection</returns>
        public static List<TCollection> GetRandomWeightedItem<TList, TCollection, TElement>(this IList<TList> collection)
            where TList : WeightedCollectionOption<TList, TCollection>
            where TCollection : IWeightedOptionElement<TCollection>, ICustomSerializable, ICustomDeserializable
            where TElement : ICustomSerializable, ICustomDeserializable
        {
	        // Empty input returns an empty list, never null.
	        if(collection.Count <= 0)
	        {
		        Logger.LogError("[Tools] RandomElementSmart but list is empty... :(");
		        return new List<TCollection>();
	        }
	        
            // Draws from the Default seeded stream.
            var randomValue = SeededRandom.GetNext();
            var totalValue = 0f;
            var totalWeight = 0f;
            // Get total weight
            foreach (var list in collection)
            {
                totalWeight += list.Weight;
            }
            // Validate total weight
            if (totalWeight <= 0)
            {
                Logger.LogError("Negative total weight of a weighted option collection");
                return new List<TCollection>();
            }
            // Normalize weight and check which option list should be picked
            foreach (var list in collection)
            {
                // Element is negative
                if (list.Weight < 0) Logger.LogError("Negative element weight in a weighted option collection");
                if(list.Weight > 0) // Skip blank elements because it's wasteful
                {
                    // Weights 2, 0 and 6 give a total of 8. The first option covers [0, 0.25) and
                    // the last reaches 1, so a draw of 0.3 returns the last.
                    totalValue += list.Weight / totalWeight;
                    if (totalValue > randomValue)
                    {
                        // Elements returns a copy, so callers may modify the list freely.
                        return list.Elements;
                    }
                }
            }
	        
            // Reached when rounding leaves the running sum at or below the draw. This fallback
            // ignores weights, so a zero-weight option can be chosen.
            Logger.LogError("Failed to draw from a weighted option list, returning random element");
	        return collection.RandomItem().Elements;
        }
    }
}
