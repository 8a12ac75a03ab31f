using System;
using CALVAREN.Items.Data;
using CALVAREN.Serialisation.Helpers;

namespace CALVAREN.Items.Container
{
    /// <summary>
    /// Per-slot state of an item (e.g. remaining durability), each entry the custom-serialized form of an item property.
    /// </summary>
    [Serializable]
    public class ItemSlotAdditionalData : StringStringDictionaryArray
    {
        public bool ContainsData(string key)
        {
            return Contains(key);
        }

        public DictionaryStringStringItem GetData(string key)
        {
            return Get(key);
        }

        /// <summary>
        /// Stores the property's SerializeCustom text, the string ItemSlot later hands back to
        /// DeserializeCustom.
        /// </summary>
        public void Add(string key, ICustomItemProperty property)
        {
            Add(key, property.SerializeCustom());
        }

        public void Clear()
        {
            // Assigns a new array rather than emptying the old one, so arrays obtained earlier
            // keep their entries.
            items = new DictionaryStringStringItem[0];
        }
    }
}
