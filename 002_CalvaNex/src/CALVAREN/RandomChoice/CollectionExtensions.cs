/*
 * Random selection helpers for lists and sets. RandomElementSmart draws from SeededRandom, so its
 * result follows the stream named by key. Shuffle, RandomItem and RandomIdx use one shared
 * unseeded System.Random, so their results cannot be reproduced from a seed.
 */
using System.Collections.Generic;

namespace CALVAREN.RandomChoice
{
    public static class CollectionExtensions
    {
        private static System.Random Random = new System.Random();
        
        public static T RandomElementSmart<T>(this List<T> list, string key) where T : IRandomizable
        {
            if (list.Count <= 0) return default;
            
            // The key must name a stream registered in SeededRandom; a null key picks the default
            // stream.
            var random01 = SeededRandom.GetNext(key);
            
            float sumAllFactors = 0;
            var sum01 = 0f;
            list.ForEach(element => sumAllFactors += element.RandomChance);

            if (sumAllFactors <= 0)
            {
                Logger.LogError($"[Tools] RandomElementSmart but sumAllFactors={sumAllFactors} need fix!");
                return default;
            }
            
            // The loop walks cumulative shares. For example, chances 1 and 3 give a sum of 4 and
            // thresholds of 0.25 and 1.0, so a draw of 0.6 returns the second element.
            foreach (var element in list)
            {
                if(element.RandomChance < 0) Logger.LogError($"[Tools] RandomElementSmart but element RandomChance is negative! element: {element}");
                if (element.RandomChance <= 0) continue;
                sum01 += element.RandomChance / sumAllFactors;
                if (sum01 > random01)
                    return element;
            }
            Logger.LogError($"[Tools] RandomElementSmart Should never be here... #nbElements: {list.Count} sumAllFactors: {sumAllFactors} random01: {random01}");
            
            // This line is reached when float rounding leaves the running share at or below the
            // draw; it falls back to a uniform pick.
            return list.RandomItem();
        }
        public static T RandomElementSmart<T>(this List<T> list) where T : IRandomizable
        {
            return list.RandomElementSmart(null);
        }

        public static void Shuffle<T>(this IList<T> list)
        {
            // Fisher–Yates shuffle in place: each pass swaps position n with a random index in the
            // range 0 to n.
            var n = list.Count;
            while (n > 1) 
            {
                n--;
                var k = Random.Next(0, n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }           
        }
        
	    public static T RandomItem<T>(this IList<T> list)
	    {
	        if(list.Count == 0) throw new System.IndexOutOfRangeException("Cannot select a random item from an empty list");
	        
	        if(list.Count == 1) return list[0];
	        
	        // Next excludes its upper bound, so every index from 0 to Count - 1 can be picked.
	        return list[Random.Next(0, list.Count)];
	    }
        
        public static T RandomItem<T>(this HashSet<T> hashSet)
        {
	        if(hashSet.Count == 0) throw new System.IndexOutOfRangeException("Cannot select a random item from an empty hashset");
	        
            // The loop enumerates up to the chosen index, so a pick can take up to Count steps.
            var randomIndex = Random.Next(0, hashSet.Count);

            var count = 0;
            foreach (var hashSetElement in hashSet)
            {
                if (count == randomIndex)
                {
                    return hashSetElement;
                }
                count ++;
            }
            
            throw new System.AccessViolationException("RandomItem in hash but didn't find any! :-(");
        }

	    public static int RandomIdx<T>(this IList<T> list)
	    {
            return Random.Next(0, list.Count);
	    }
    }
}
