/*
 * Serialisable form of a floor tile that converts to and from the text 'position.tileId.skin' and
 * can be turned back into a DataFloorTile.
 */
using System;
using CALVAREN.WorldMap.Grid.Coordinates;
using CALVAREN.WorldMap.Grid.Models;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    public class DataFloorTileModel
    {
        public GridCoordinateModel position;
        public string floorTileId;
        public string floorSkin;

        public DataFloorTileModel() {}
        
        /// <summary>
        /// Parses the text written by Serialize by index: part 0 is the coordinate, part 1 the tile
        /// id and part 2 the skin. None of these parts may contain a '.', or the indices would
        /// shift.
        /// </summary>
        public DataFloorTileModel(string serializedData)
        {
            string[] splitString = serializedData.Split('.');
            position = new GridCoordinateModel(splitString[0]);
            floorTileId = splitString[1];
            floorSkin = splitString[2];
        }

        public DataFloorTileModel(GridCoordinateModel position, string floorTileId, string floorSkin)
        {
            this.position = position;
            this.floorTileId = floorTileId;
            this.floorSkin = floorSkin;
        }

        public string Serialize()
        {
            return position.SerializeCustom() + "." + floorTileId+"."+floorSkin;
        }
        
        public DataFloorTile GetData()
        {
            return new DataFloorTile(new GridFloorCoordinate(position), floorTileId, floorSkin);
        }
    }
    
}
