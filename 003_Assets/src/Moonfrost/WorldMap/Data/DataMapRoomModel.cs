/*
 * Flattened form of a room that converts to and from DataMapRoom and to and from one text record.
 * The record has seven '&'-separated fields in a fixed order: id, name, type, floor cells, wall
 * positions, lowest floor level and highest floor level. Floor cells and wall positions are joined
 * with '~', and each wall position is written by DataWallSegmentPositionModel. Reading relies
 * purely on index, so writing and parsing must keep the same field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Moonfrost.WorldMap.Data.Rooms;
using CALVAREN.WorldMap.Grid.Coordinates;

namespace Moonfrost.WorldMap.Data
{
    public class DataMapRoomModel
    {
        public string Id;
        public string Name;
        public DataRoomType Type;
        public GridFloorCoordinate[] Floor;
        public DataWallSegmentPosition[] Walls;
        public int MinYFloor;
        public int MaxYFloor;

        public DataMapRoomModel() {}

        /// <summary>
        /// Copies the room's collections into arrays so they can be indexed and written in a stable
        /// order.
        /// </summary>
        public DataMapRoomModel(DataMapRoom dataMapRoom)
        {
            Id = dataMapRoom.Id;
            Name = dataMapRoom.Name;
            Type = dataMapRoom.Type;
            Floor = dataMapRoom.Floor.ToArray();
            Walls = dataMapRoom.Walls.ToArray();
            MinYFloor = dataMapRoom.MinYFloor;
            MaxYFloor = dataMapRoom.MaxYFloor;
        }

        /// <summary>
        /// Expects exactly the layout written by SerializeCustom. For example, a record whose
        /// fourth field holds two '~'-joined coordinates, whose fifth field is empty, and whose
        /// last fields are 0 and 2 gives two floor cells, no walls, MinYFloor 0 and MaxYFloor 2. Id
        /// and Name must not contain '&amp;', or the '|' that DataMapRoomsModel places between
        /// rooms.
        /// </summary>
        public DataMapRoomModel(string serializedString)
        {
            string[] splitString = serializedString.Split("&");
            Id = splitString[0];
            Name = splitString[1];
            // Enum.Parse reads back the enum name that AppendJoin wrote through ToString.
            Type = Enum.Parse<DataRoomType>(splitString[2]);
            Floor = DeserializeFloors(splitString[3]);
            Walls = DeserializeWalls(splitString[4]);
            MinYFloor = int.Parse(splitString[5]);
            MaxYFloor = int.Parse(splitString[6]);
        }

        /// <summary>
        /// Building HashSets removes any duplicate cells or wall positions, so a round trip can
        /// shrink the arrays.
        /// </summary>
        public DataMapRoom GetData()
        {
            return new DataMapRoom()
            {
                Id = Id,
                Name = Name,
                Type = Type,
                Floor = new HashSet<GridFloorCoordinate>(Floor),
                Walls = new HashSet<DataWallSegmentPosition>(Walls),
                MinYFloor = MinYFloor,
                MaxYFloor = MaxYFloor,
            };
        }

        public string SerializeCustom()
        {
            StringBuilder builder = new StringBuilder();
            // AppendJoin calls ToString on each value, so Type is written as its enum name and the
            // two ints as plain numbers.
            builder.AppendJoin("&", Id, Name, Type, GetFloorSerialised(), GetWallsSerialised(), MinYFloor, MaxYFloor);
            return builder.ToString();
        }

        private GridFloorCoordinate[] DeserializeFloors(string serializedFloors)
        {
            // An empty field means no floor cells. GetFloorSerialised writes an empty field for an
            // empty array, so this case survives a round trip.
            if (string.IsNullOrEmpty(serializedFloors))
            {
                return Array.Empty<GridFloorCoordinate>();
            }

            string[] splitString = serializedFloors.Split("~");
            GridFloorCoordinate[] floors = new GridFloorCoordinate[splitString.Length];
            for (int i = 0; i < splitString.Length; i++)
            {
                floors[i] = new GridFloorCoordinate(splitString[i]);
            }

            return floors;
        }

        private DataWallSegmentPosition[] DeserializeWalls(string serializedWalls)
        {
            if (string.IsNullOrEmpty(serializedWalls))
            {
                return Array.Empty<DataWallSegmentPosition>();
            }

            string[] splitString = serializedWalls.Split("~");
            DataWallSegmentPosition[] walls = new DataWallSegmentPosition[splitString.Length];
            for (int i = 0; i < splitString.Length; i++)
            {
                // Each piece goes through the position model to produce the runtime
                // DataWallSegmentPosition.
                DataWallSegmentPositionModel model = new DataWallSegmentPositionModel(splitString[i]);
                walls[i] = model.GetData();
            }

            return walls;
        }

        private string GetFloorSerialised()
        {
            StringBuilder builder = new StringBuilder();
            string[] serializedFloors = new string[Floor.Length];
            for (int i = 0; i < Floor.Length; i++)
            {
                GridFloorCoordinate floor = Floor[i];
                // Each coordinate is written through its serializable model so that
                // DeserializeFloors can rebuild it with the GridFloorCoordinate string
                // constructor.
                serializedFloors[i] = floor.GetSerializableModel().SerializeCustom();
            }

            builder.AppendJoin("~", serializedFloors);
            return builder.ToString();
        }

        private string GetWallsSerialised()
        {
            StringBuilder builder = new StringBuilder();
            string[] serializedWalls = new string[Walls.Length];
            for (int i = 0; i < Walls.Length; i++)
            {
                DataWallSegmentPosition wall = Walls[i];
                serializedWalls[i] = wall.GetModel().SerializeCustom();
            }

            builder.AppendJoin("~", serializedWalls);
            return builder.ToString();
        }
    }
}
