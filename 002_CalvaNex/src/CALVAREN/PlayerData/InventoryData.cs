using System;
using System.Collections.Generic;
using CALVAREN.Items.Container;
using Newtonsoft.Json;

namespace CALVAREN.PlayerData
{
    [Serializable]
    public class InventoryData
    {

        public List<ItemSlotModel> ItemList = new List<ItemSlotModel>();

        public string SerializeJSON()
        {
            // Serializes this object directly. ItemList starts as an empty list, so it is written
            // as [] rather than null.
            return JsonConvert.SerializeObject(this);
        }
        
    }
}
