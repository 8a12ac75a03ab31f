using System;
using System.Collections.Generic;

namespace CALVAREN.Serialisation.Helpers
{
    [Serializable]
    public class GenericTupleKeySerializableDictionary<TKey1, TKey2, TValue>
    {
        /// <summary>
        /// Each tuple key is stored as two separate fields so the map can be written as a flat
        /// array.
        /// </summary>
        public TupleDictionaryEntry<TKey1, TKey2, TValue>[] entries;

        public Dictionary<(TKey1, TKey2), TValue> RetreaveDictionary()
        {
            var dictionary = new Dictionary<(TKey1, TKey2), TValue>();
            // On a duplicate (key1, key2) pair the later entry overwrites the earlier one.
            foreach (var entry in entries) dictionary[(entry.key1, entry.key2)] = entry.value;

            return dictionary;
        }

        public void PopulateFromDictionary(Dictionary<(TKey1, TKey2), TValue> dict)
        {
            var entryList = new List<TupleDictionaryEntry<TKey1, TKey2, TValue>>(dict.Count);
            // Each tuple key is split into key1 and key2, e.g. (3, "a") becomes key1 = 3, key2 =
            // "a".
            foreach (var key in dict.Keys)
                entryList.Add(new TupleDictionaryEntry<TKey1, TKey2, TValue>(key.Item1, key.Item2, dict[key]));

            entries = entryList.ToArray();
        }
    }

    [Serializable]
    public class TupleDictionaryEntry<TKey1, TKey2, TValue>
    {
        public TKey1 key1;
        public TKey2 key2;

        public TValue value;

        public TupleDictionaryEntry(TKey1 key1, TKey2 key2, TValue value)
        {
            this.key1 = key1;
            this.key2 = key2;
            this.value = value;
        }
    }
}
