/*
 * Groups map rooms into buildings. Whenever the room manager reports its rooms refreshed, every
 * room that does not touch the map edge is flood-filled through its neighbours. Each connected
 * group becomes one building, and its record is stored under the id of every member room.
 * Neighbours are found by probing the floor cells next to each wall, and one step above and below
 * the room's top and bottom floor rows. TryGetBuildingByRoomId answers from the result of the
 * latest refresh.
 */
using CALVAREN.WorldMap.Grid.Coordinates;
using CALVAREN.WorldMap.Grid;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using Moonfrost.WorldMap.Grid;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers
{
    public class MapBuildingManager
    {
        private MapRoomManager _mapRoomManager;
        /// <summary>
        /// Several room ids point to the same building instance. During CalculateBuildings, a key's
        /// presence also marks that room as already grouped.
        /// </summary>
        private Dictionary<string, DataMapBuilding> _mapBuildingsByRoomId = new Dictionary<string, DataMapBuilding>();

        public MapBuildingManager(MapRoomManager mapRoomManager)
        {
            _mapRoomManager = mapRoomManager;
            _mapRoomManager.OnRoomsRefreshed -= CalculateBuildings;
            _mapRoomManager.OnRoomsRefreshed += CalculateBuildings;
        }

        ~MapBuildingManager()
        {
            if (_mapRoomManager != null)
            {
                _mapRoomManager.OnRoomsRefreshed -= CalculateBuildings;
            }
        }
        /// <summary>
        /// Rebuilds from scratch: the map is emptied first, so no building from an earlier room
        /// layout survives. The ContainsKey check skips rooms already absorbed by an earlier flood
        /// fill. For rooms A, B and C that are all connected, only A starts a fill, and B and C are
        /// then found in the map.
        /// </summary>
        public void CalculateBuildings()
        {
            _mapBuildingsByRoomId.Clear();
            
            foreach (DataMapRoom room in _mapRoomManager.GetAllRooms())
            {
                if (room.Type != DataRoomType.TouchesEdge && !_mapBuildingsByRoomId.ContainsKey(room.Id))
                {
                    DataMapBuilding building = GenerateBuildingFromRoom(room);
                    AddBuilding(building);
                }
            }
        }
        public bool TryGetBuildingByRoomId(string roomId, out DataMapBuilding building)
        {
            return _mapBuildingsByRoomId.TryGetValue(roomId, out building);
        }
        /// <summary>
        /// A room reached by two separate fills is logged here and keeps its first building,
        /// because TryAdd leaves the existing entry untouched.
        /// </summary>
        private void AddBuilding(DataMapBuilding mapBuilding)
        {
            if (mapBuilding == null)
            {
                return;
            }
            
            foreach (string roomId in mapBuilding.RoomIds)
            {
                if (!_mapBuildingsByRoomId.TryAdd(roomId, mapBuilding))
                {
                    Debug.LogError($"Room id {roomId} already exists in building map!");
                }
            }
        }
        /// <summary>
        /// Depth-first fill with an explicit stack. foundRooms both collects the result and stops
        /// revisits, since HashSet.Add returns false for an id already seen. With A next to B and B
        /// next to C, starting at A: popping A pushes B, popping B pushes C (A is skipped), and
        /// popping C adds nothing, giving {A, B, C}. A room with no neighbours yields a building of
        /// just itself.
        /// </summary>
        private DataMapBuilding GenerateBuildingFromRoom(DataMapRoom room)
        {
            var foundRooms = new HashSet<string>();
            var toCheckRooms = new Stack<DataMapRoom>();
            
            toCheckRooms.Push(room);
            foundRooms.Add(room.Id);

            while (toCheckRooms.TryPop(out DataMapRoom currentRoom))
            {
                if (TryGetAdjacentRooms(currentRoom, out DataMapRoom[] adjacentRooms))
                {
                    foreach (var adjacentRoom in adjacentRooms)
                    {
                        if (foundRooms.Add(adjacentRoom.Id))
                        {
                            toCheckRooms.Push(adjacentRoom);
                        }
                    }
                }
            }
            
            // RoomIds follows HashSet enumeration order, so no member is guaranteed to come first.
            return new DataMapBuilding
            {
                RoomIds = new List<string>(foundRooms.ToArray()),
                BuildingName = ""
            };
        }
        /// <summary>
        /// Returns false with a null array when no qualifying neighbour exists, and the caller only
        /// iterates on true. The HashSet stops a room reached through several walls or floor cells
        /// from appearing twice.
        /// </summary>
        private bool TryGetAdjacentRooms(DataMapRoom room, out DataMapRoom[] adjacentRooms)
        {
            var adjacentRoomsList = new HashSet<DataMapRoom>();
            
            foreach (var wallSegmentPosition in room.Walls)
            {
                GridFloorCoordinate[] floors = MapTransforms.GetFloorsAdjacentToWall(wallSegmentPosition);
                foreach (var floor in floors)
                {
                    CheckFloorForAdjacentRoom(room, floor, adjacentRoomsList);
                }
            }

            foreach (var roomFloor in room.Floor)
            {
                // Only floor cells on the room's lowest or highest row are probed vertically, one
                // step up and one step down. A probe that lands inside the room itself is dropped
                // by the self check in CheckFloorForAdjacentRoom.
                if (roomFloor.y == room.MinYFloor || roomFloor.y == room.MaxYFloor)
                {
                    var upFloor = roomFloor + GridCoordinate.up;
                    var downFloor = roomFloor + GridCoordinate.down;

                    CheckFloorForAdjacentRoom(room, upFloor, adjacentRoomsList);
                    CheckFloorForAdjacentRoom(room, downFloor, adjacentRoomsList);
                }
            }
            
            if (adjacentRoomsList.Count > 0)
            {
                adjacentRooms = adjacentRoomsList.ToArray();
                return true;
            }
            
            adjacentRooms = null;
            return false;
        }
        
        /// <summary>
        /// Adds the room that owns the given floor cell, unless no room owns it, it is the room
        /// being examined, or it touches the map edge. Because of the last case, edge rooms never
        /// join a building.
        /// </summary>
        private void CheckFloorForAdjacentRoom(DataMapRoom room, GridFloorCoordinate topCoordinate,
            HashSet<DataMapRoom> adjacentRoomsList)
        {
            if (_mapRoomManager.TryGetRoomByFloor(topCoordinate, out DataMapRoom adjacentRoom)
                && adjacentRoom != room
                && adjacentRoom.Type != DataRoomType.TouchesEdge)
            {
                adjacentRoomsList.Add(adjacentRoom);
            }
        }
    }
}
