/*
 * Saved form of a slot: item id, quantity and per-slot key/value state entries.
 */
using System;
using CALVAREN.Serialisation.Helpers;

namespace CALVAREN.Items.Container
{
    [Serializable]
    public class ItemSlotModel
    {
        public string itemId;
        public int quantity;
        public DictionaryStringStringItem[] additionalData = new DictionaryStringStringItem[0];
    }
}
