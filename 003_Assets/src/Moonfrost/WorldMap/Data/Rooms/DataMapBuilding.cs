/*
 * Serializable building, made of its name and the ids of the rooms it contains.
 */
using System;
using System.Collections.Generic;

namespace Moonfrost.WorldMap.Data.Rooms
{
    [Serializable]
    public class DataMapBuilding
    {
        public List<string> RoomIds;
        public string BuildingName;
    }
}
