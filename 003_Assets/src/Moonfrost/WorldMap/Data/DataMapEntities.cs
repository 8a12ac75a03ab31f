/*
 * Serializable lists of a map's placed entities, with static items, plants and doors each kept in
 * its own list.
 */
using System;
using System.Collections.Generic;
using Moonfrost.Items.Data;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataMapEntities
    {
        public List<DataStaticItem> ItemsData;
        public List<PlantData> PlantData;
        public List<DoorData> DoorData;
    }
}
