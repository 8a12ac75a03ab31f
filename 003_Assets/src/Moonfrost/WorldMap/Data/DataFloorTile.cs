/*
 * Runtime record of one floor tile, made of its grid coordinate, tile id and skin. It has
 * field-by-field equality operators and converts to the string-serializable DataFloorTileModel.
 */
using System;
using CALVAREN.WorldMap.Grid.Coordinates;
using CALVAREN.WorldMap.Grid.Models;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public struct DataFloorTile
    {
        public GridFloorCoordinate Position;
        public string FloorTileId;
        public string FloorSkin;
        
        public DataFloorTile(GridFloorCoordinate position, string floorTileId, string floorSkin)
        {
            Position = position;
            FloorTileId = floorTileId;
            FloorSkin = floorSkin;
        }

        /// <summary>
        /// Two tiles are equal only when the coordinate, tile id and skin all match, and != is the
        /// exact negation of this.
        /// </summary>
        public static bool operator ==(DataFloorTile a, DataFloorTile b)
        {
            return a.Position == b.Position && 
                   a.FloorTileId == b.FloorTileId &&
                   a.FloorSkin == b.FloorSkin;;
        }
        
        public static bool operator !=(DataFloorTile a, DataFloorTile b)
        {
            return a.Position != b.Position || 
                   a.FloorTileId != b.FloorTileId ||
                   a.FloorSkin != b.FloorSkin;;
        }
        
        /// <summary>
        /// Converts the coordinate to its GridCoordinateModel form, and DataFloorTileModel.GetData
        /// reverses this.
        /// </summary>
        public DataFloorTileModel GetSerializableModel()
        {
            return new DataFloorTileModel(Position.GetSerializableModel(), FloorTileId, FloorSkin);
        }
    }
}
