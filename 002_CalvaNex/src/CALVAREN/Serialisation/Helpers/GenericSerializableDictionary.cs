using System;
using System.Collections.Generic;

namespace CALVAREN.Serialisation.Helpers
{
    [Serializable]
    public class GenericSerializableDictionary<TKey, TValue>
    {
        /// <summary>
        /// Only this array is serialized; the Dictionary is rebuilt on each call.
        /// </summary>
        public DictionaryEntry<TKey, TValue>[] entries;

        public Dictionary<TKey, TValue> RetreaveDictionary()
        {
            var dictionary = new Dictionary<TKey, TValue>();
            // On duplicate keys the later entry wins.
            foreach (var entry in entries) dictionary[entry.key] = entry.value;

            return dictionary;
        }

        public void PopulateFromDictionary(Dictionary<TKey, TValue> dict)
        {
            var entryList = new List<DictionaryEntry<TKey, TValue>>(dict.Count);
            // Entry order follows the dictionary's enumeration order.
            foreach (var key in dict.Keys) entryList.Add(new DictionaryEntry<TKey, TValue>(key, dict[key]));

            entries = entryList.ToArray();
        }
    }

    [Serializable]
    public class DictionaryEntry<TKey, TValue>
    {
        public TKey key;

        public TValue value;

        public DictionaryEntry(TKey key, TValue value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
