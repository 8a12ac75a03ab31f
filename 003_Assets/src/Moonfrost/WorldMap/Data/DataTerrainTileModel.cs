/*
 * Serializable terrain tile model that writes 'elevation.type.coordinate.tags'. The tags part is
 * the JSON of every tag collection, appended with no separator between them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CALVAREN;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid.Models;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataTerrainTileModel : ICustomSerializable
    {
        public int elevation;
        public string type;
        public GridCoordinateModel gridPos;
        public List<ISerializable> tagCollections;

        public string SerializeCustom()
        {
            StringBuilder sb = new StringBuilder();
            // An empty tag list leaves the final part empty, but its leading '.' is still written.
            foreach (ISerializable t in tagCollections)
            {
                sb.Append(t.SerializeJSON());
            }

            return
                $"{elevation}.{type}.{gridPos.SerializeCustom()}.{sb}";
        }
    }
}
