/*
 * Saved form of all rooms on a map. It is built from DataMapRooms by asking each room for its
 * model, written as one string with '|' between room records, parsed back from such a string, and
 * rebuilt into DataMapRooms.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Moonfrost.WorldMap.Data.Rooms;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    public class DataMapRoomsModel
    {
        public DataMapRoomModel[] rooms;

        public DataMapRoomsModel(DataMapRooms mapRooms)
        {
            // The array follows the order of the Rooms list, and Serialize keeps that order.
            rooms = new DataMapRoomModel[mapRooms.Rooms.Count];
            for (int i = 0; i < mapRooms.Rooms.Count; i++)
            {
                rooms[i] = mapRooms.Rooms[i].GetSerializableModel();
            }
        }
        
        public DataMapRoomsModel(string serializedData)
        {
            // Null or empty text means no rooms, which matches the empty string Serialize returns
            // for an empty array.
            if (string.IsNullOrEmpty(serializedData))
            {
                rooms = Array.Empty<DataMapRoomModel>();
                return;
            }
            
            // Two rooms are written as 'roomA|roomB', and this split turns them back into two
            // DataMapRoomModel records.
            string[] splitString = serializedData.Split("|");
            rooms = new DataMapRoomModel[splitString.Length];
            for (int i = 0; i < splitString.Length; i++)
            {
                rooms[i] = new DataMapRoomModel(splitString[i]);
            }
        }

        public string Serialize()
        {
            StringBuilder builder = new StringBuilder();
            for (var index = 0; index < rooms.Length; index++)
            {
                DataMapRoomModel model = rooms[index];
                builder.Append(model.SerializeCustom());
                if (index < rooms.Length - 1)
                {
                    builder.Append("|");
                }
            }

            return builder.ToString();
        }

        public DataMapRooms GetData()
        {
            DataMapRooms dataMapRooms = new DataMapRooms();
            dataMapRooms.Rooms = new List<DataMapRoom>(rooms.Length);
            for (int i = 0; i < rooms.Length; i++)
            {
                dataMapRooms.Rooms.Add(rooms[i].GetData());
            }
            
            return dataMapRooms;
        }
    }
}
