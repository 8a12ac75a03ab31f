/*
 * Keeps named System.Random streams in a static dictionary, so draws on one key do not advance
 * another. Only three keys exist; any other key makes the dictionary lookup throw
 * KeyNotFoundException, and a null or empty key means the default stream. The climate stream has a
 * fixed seed, so its sequence repeats on every run.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.RandomChoice
{
    public static class SeededRandom
    {
        public const string REALTIME_KEY = "Realtime";
        public const string DEFAULT_KEY = "Default";
        public const string CLIMATE_KEY = "Climate";

        static Dictionary<string, Random> s_customSeeds = new Dictionary<string, Random>
        {
            {REALTIME_KEY, new Random()},
            {DEFAULT_KEY, new Random()},
            {CLIMATE_KEY, new Random(1488)}
        };

        public static void InitDefaultSeed(int seed)
        {
            // Reseeding replaces the stream, so later default draws repeat for the same seed.
            s_customSeeds[DEFAULT_KEY] = new Random(seed);
        }

        public static void InitRealtimeSeed()
        {
            s_customSeeds[REALTIME_KEY] = new Random(Guid.NewGuid().GetHashCode());
        }

        public static float GetNext(string key = null)
        {
            if (string.IsNullOrEmpty(key)) key = DEFAULT_KEY;
            return (float)s_customSeeds[key].NextDouble();
        }

        public static float GetRange(float min, float max, string key = null)
        {
            // Equal bounds return at once without consuming a draw from the stream.
            if(min == max) return min;
            if (string.IsNullOrEmpty(key)) key = DEFAULT_KEY;

            float high;
            float low;

            // Reversed bounds are swapped. For example, GetRange(5f, 2f) returns 2 plus a draw
            // times 3.
            if (min > max)
            {
                low = max;
                high = min;
            }
            else
            {
                low = min;
                high = max;
            }

            return (float)s_customSeeds[key].NextDouble()*(high-low) + low;
        }

        public static int GetRange(int min, int max, string key = null)
        {
            if(min == max) return min;
            if (string.IsNullOrEmpty(key)) key = DEFAULT_KEY;

            int high;
            int low;

            if (min > max)
            {
                low = max;
                high = min;
            }
            else
            {
                low = min;
                high = max;
            }

            // Next excludes its upper bound, so GetRange(1, 4) returns 1, 2 or 3.
            return s_customSeeds[key].Next(low, high);
        }

        public static float GetRealtimeRange(float min, float max)
        {
            return GetRange(min, max, REALTIME_KEY);
        }

        public static int GetRealtimeRange(int min, int max)
        {
            return GetRange(min, max, REALTIME_KEY);
        }
    }
}
