/*
 * Serializable zone defined by the list of entity-grid coordinates it covers.
 */
using System;
using System.Collections.Generic;
using CALVAREN.WorldMap.Grid;

namespace Moonfrost.WorldMap.Data.Zone
{
    [Serializable]
    public class DataMapZone
    {
        public List<GridEntitiesCoordinate> ZoneArea;
    }
}
