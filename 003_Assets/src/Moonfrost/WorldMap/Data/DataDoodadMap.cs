/*
 * Serializable holder for the list of doodads placed on a map.
 */
using System;
using System.Collections.Generic;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataDoodadMap
    {
        public List<DataDoodad> PlacedDoodads;
    }
}
