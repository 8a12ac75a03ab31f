using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Items.Container;
using CALVAREN.Serialisation;

namespace CALVAREN.Serialisation.Helpers
{
    /// <summary>
    /// Flat array form of a string-to-ItemSlotModel map.
    /// </summary>
    [Serializable]
    public class StringItemArray
    {
       
        public DictionaryItemSlot[] items;
        
        public Dictionary<string, ItemSlotModel> RetrieveDictionary()
        {
            var dictionary = new Dictionary<string, ItemSlotModel>();
            // On duplicate keys the last slot wins.
            foreach (var slot in items) dictionary[slot.key] = slot.value;
            return dictionary;
        }

        
     
    }
    
    [Serializable]
    public class DictionaryItemSlot
    {
        public string key;
        public ItemSlotModel value;

        public DictionaryItemSlot(string key, ItemSlotModel value)
        {
            this.key = key;
            this.value = value;
        }
    }

    [Serializable]
    public class StringStringDictionaryArray
    {
        /// <summary>
        /// Starts as an empty array so Add, Remove, Contains and Get work before any data is
        /// assigned.
        /// </summary>
        public DictionaryStringStringItem[] items = new DictionaryStringStringItem[0];

        public Dictionary<string, string> RetreaveDictionary()
        {
            var dictionary = new Dictionary<string, string>();
            foreach (var stringStringDictionaryItem in items) dictionary[stringStringDictionaryItem.key] = stringStringDictionaryItem.value;
            return dictionary;
        }

        /// <summary>
        /// An existing key has its value replaced in place, which keeps keys unique and positions
        /// unchanged. Keys compare with string.Equals, which is ordinal and case-sensitive.
        /// </summary>
        public void Add(string key, string value)
        {
            for (var i = 0; i < items.Length; i++)
            {
                if (items[i].key.Equals(key))
                {
                    items[i].value = value;
                    return;
                }
            }

            var newItem = new DictionaryStringStringItem(key, value);

            // A new key is appended at the end, copying the whole array into a new one.
            items = items.Append(newItem).ToArray();
        }

        /// <summary>
        /// Removing an absent key does nothing.
        /// </summary>
        public void Remove(string key)
        {
            int index;
            if (!Contains(key, out index))
            {
                return;
            }

            var itemList = items.ToList();

            itemList.RemoveAt(index);

            items = itemList.ToArray();
        }

        public bool Contains(string key)
        {
            foreach (var stringStringDictionaryItem in items)
            {
                if (stringStringDictionaryItem.key.Equals(key))
                {
                    return true;
                }
            }

            return false;
        }

        public bool Contains(string key, out int index)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].key.Equals(key))
                {
                    index = i;
                    return true;
                }
            }

            index = -1;
            return false;
        }

        /// <summary>
        /// Returns the stored entry itself, so setting its value changes this collection. Returns
        /// null when the key is absent.
        /// </summary>
        public DictionaryStringStringItem Get(string key)
        {
            foreach (var stringStringDictionaryItem in items)
            {
                if (stringStringDictionaryItem.key.Equals(key))
                {
                    return stringStringDictionaryItem;
                }
            }

            return null;
        }
    }
}
