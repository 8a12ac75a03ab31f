/*
 * Tracks the rooms of the map, meaning groups of floor coordinates enclosed by walls, in a
 * DataMapRooms list with three lookup caches: by ID, by floor coordinate and by wall segment.
 * RefreshData must supply the data before most other methods are called, and SetDependencies hooks
 * the manager to wall and floor change events. CalculateMapRooms rebuilds every room from scratch.
 * The event handlers do a local update instead: they drop the affected floor or rooms, run the
 * room finder near the change, and merge each found room into any room it overlaps.
 * OnRoomsRefreshed fires after either path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using Moonfrost.WorldMap.Grid;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap.Tiling;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers
{
    public class MapRoomManager
    {
        #region Events

        /// <summary>
        /// Raised after a full recalculation and after every incremental refresh, including
        /// refreshes that found no rooms.
        /// </summary>
        public event Action OnRoomsRefreshed;
        public event Action<DataMapRoom> OnRoomDeleted;

        #endregion

        #region Parameters

        public bool AutoRefreshRooms => _autoRefreshRooms;

        #endregion

        #region Fields

        // Helpers
        private MapRoomFinder _mapRoomFinder;

        // Data
        private DataMapRooms _mapRoomData;

        /// <summary>
        /// Built from _mapRoomData.Rooms. It has to stay in step with that list, because AddRoom
        /// uses Dictionary.Add and throws on an ID that is already present.
        /// </summary>
        private Dictionary<string, DataMapRoom> _mapRoomsById = new Dictionary<string, DataMapRoom>();
        /// <summary>
        /// Each floor coordinate belongs to at most one room. When a second room claims a
        /// coordinate, the first owner is kept and an error is logged.
        /// </summary>
        private Dictionary<GridFloorCoordinate, DataMapRoom> _mapRoomsByFloor = new Dictionary<GridFloorCoordinate, DataMapRoom>();
        /// <summary>
        /// One wall segment can border several rooms, so each entry holds a set. RemoveRoom drops
        /// an entry once its set becomes empty.
        /// </summary>
        private Dictionary<DataWallSegmentPosition, HashSet<DataMapRoom>> _mapRoomsByWall = new Dictionary<DataWallSegmentPosition, HashSet<DataMapRoom>>();

        // Parameters
        private MapRoomFinder.EnumRoomFinderAlgorithm _currentAlgorithm;
        /// <summary>
        /// When false, all four change handlers return at once and the caches go stale until
        /// CalculateMapRooms or RefreshData is called.
        /// </summary>
        private bool _autoRefreshRooms = true;

        // Dependencies
        private MapWallManager _mapWallManager;
        private MapFloorManager _mapFloorManager;
        private GridTerrain _gridTerrain;

        #endregion

        #region Publics

        public MapRoomManager(Map map)
        {
            _mapRoomFinder = new MapRoomFinder(map);
        }

        /// <summary>
        /// Detaches the handlers from whichever managers SetDependencies stored last.
        /// </summary>
        ~MapRoomManager()
        {
            if (_mapWallManager != null)
            {
                _mapWallManager.OnWallSegmentsAdded -= OnWallSegmentsAdded;
                _mapWallManager.OnWallSegmentsRemoved -= OnWallSegmentsRemoved;
            }

            if (_mapFloorManager != null)
            {
                _mapFloorManager.OnFloorTilesSavedAdded -= OnFloorTilesAdded;
                _mapFloorManager.OnFloorTilesSavedRemoved -= OnFloorTilesRemoved;
            }
        }

        /// <summary>
        /// Each handler is removed before it is added. Calling this twice with the same managers
        /// therefore leaves one subscription per event instead of two.
        /// </summary>
        public void SetDependencies(GridTerrain gridTerrain, MapWallManager mapWallManager, MapFloorManager mapFloorManager)
        {
            _gridTerrain = gridTerrain;

            // Wall
            _mapWallManager = mapWallManager;
            _mapWallManager.OnWallSegmentsAdded -= OnWallSegmentsAdded;
            _mapWallManager.OnWallSegmentsRemoved -= OnWallSegmentsRemoved;
            _mapWallManager.OnWallSegmentsAdded += OnWallSegmentsAdded;
            _mapWallManager.OnWallSegmentsRemoved += OnWallSegmentsRemoved;

            // Floor
            _mapFloorManager = mapFloorManager;
            _mapFloorManager.OnFloorTilesSavedAdded -= OnFloorTilesAdded;
            _mapFloorManager.OnFloorTilesSavedRemoved -= OnFloorTilesRemoved;
            _mapFloorManager.OnFloorTilesSavedAdded += OnFloorTilesAdded;
            _mapFloorManager.OnFloorTilesSavedRemoved += OnFloorTilesRemoved;
        }

        /// <summary>
        /// After this, _mapRoomData is null, so RefreshData has to run again before any method that
        /// reads the room list.
        /// </summary>
        public void CleanUp()
        {
            _mapRoomData = null;
            _mapRoomsByFloor.Clear();
            _mapRoomsById.Clear();
        }

        /// <summary>
        /// Adopts the given room list as the current one and rebuilds all three caches from it.
        /// </summary>
        public void RefreshData(DataMapRooms mapRooms)
        {
            _mapRoomData = mapRooms;
            RebuildRoomCache();
        }

        public void SetSearchAlgorithm(MapRoomFinder.EnumRoomFinderAlgorithm algorithm)
        {
            _currentAlgorithm = algorithm;
        }

        public void CalculateMapRooms()
        {
            // Clear Data
            _mapRoomData.Rooms.Clear();
            // Every room is replaced, and each one gets a fresh GUID from CreateDataMapRoom, so
            // room IDs do not survive a full recalculation.
            _mapRoomsByWall.Clear();
            _mapRoomsByFloor.Clear();
            _mapRoomsById.Clear();

            // The finder results are copied to an array before AddRoom starts changing the list
            // and caches.
            MapRoomFinder.Room[] rooms = _mapRoomFinder.FindAllRooms(_currentAlgorithm).ToArray();
            foreach (MapRoomFinder.Room room in rooms)
            {
                DataMapRoom roomData = CreateDataMapRoom(room.RoomCoordinates, room.RoomWalls, room.RoomType);
                AddRoom(roomData);
            }

            OnRoomsRefreshed?.Invoke();
        }

        /// <summary>
        /// Returns a copy of the list, so reordering or changing the array does not touch the
        /// stored rooms.
        /// </summary>
        public DataMapRoom[] GetAllRooms()
        {
            return _mapRoomData.Rooms.ToArray();
        }

        public bool TryGetRoomById(string roomId, out DataMapRoom room)
        {
            return _mapRoomsById.TryGetValue(roomId, out room);
        }

        public bool TryGetRoomByFloor(GridFloorCoordinate floorCoordinate, out DataMapRoom room)
        {
            return _mapRoomsByFloor.TryGetValue(floorCoordinate, out room);
        }

        /// <summary>
        /// The set is copied to an array, so callers cannot change the cache. On a miss, rooms is
        /// null rather than empty.
        /// </summary>
        public bool TryGetRoomsByWall(DataWallSegmentPosition wallSegment, out DataMapRoom[] rooms)
        {
            if (_mapRoomsByWall.TryGetValue(wallSegment, out HashSet<DataMapRoom> hashSetRooms))
            {
                rooms = hashSetRooms.ToArray();
                return true;
            }

            rooms = null;
            return false;
        }

        public int GetRoomCount()
        {
            return _mapRoomData.Rooms.Count;
        }

        public string GetSerialised()
        {
            return _mapRoomData.GetSerializableModel().Serialize();
        }

        public void SetAutoRefreshRooms(bool autoRefresh)
        {
            _autoRefreshRooms = autoRefresh;
        }

        public void RebuildRoomCache()
        {
            _mapRoomsById.Clear();
            _mapRoomsByWall.Clear();
            _mapRoomsByFloor.Clear();

            foreach (DataMapRoom dataMapRoom in _mapRoomData.Rooms)
            {
                // ID to Room
                bool validId = _mapRoomsById.TryAdd(dataMapRoom.Id, dataMapRoom);
                // A room with a duplicate ID is left out of all three caches but still stays in
                // _mapRoomData.Rooms.
                if (!validId)
                {
                    Debug.LogError("Duplicate room ID found! " + dataMapRoom.Id);
                    continue;
                }

                // Floor to Individual Room
                foreach (GridFloorCoordinate gridFloorCoordinate in dataMapRoom.Floor)
                {
                    // On a conflict the earlier room keeps the coordinate, and the loop goes on
                    // with the remaining tiles.
                    bool validFloor = _mapRoomsByFloor.TryAdd(gridFloorCoordinate, dataMapRoom);
                    if (!validFloor)
                    {
                        Debug.LogError($"Floor already belongs to another room! Floor Coordinate: {gridFloorCoordinate}, Existing Room ID: {_mapRoomsByFloor[gridFloorCoordinate].Id}, New Room ID: {dataMapRoom.Id}");
                    }
                }

                // Wall to Room(s)
                foreach (DataWallSegmentPosition wall in dataMapRoom.Walls)
                {
                    // Rooms on both sides of a wall end up in the same set for that wall.
                    if (_mapRoomsByWall.TryGetValue(wall, out HashSet<DataMapRoom> rooms))
                    {
                        // Add to existing wall segment
                        rooms.Add(dataMapRoom);
                    }
                    else
                    {
                        // Create new entry
                        _mapRoomsByWall.Add(wall, new HashSet<DataMapRoom>() { dataMapRoom });
                    }
                }
            }
        }

        #endregion

        #region Privates

        /// <summary>
        /// The finder only searches from the given coordinates, and the HashSet drops any
        /// coordinate that was passed twice. Each room found is then added on its own or merged.
        /// </summary>
        private void RefreshRooms(GridFloorCoordinate[] floorCoordinates)
        {
            HashSet<GridFloorCoordinate> floorCoordinatesInRooms = new HashSet<GridFloorCoordinate>(floorCoordinates);

            MapRoomFinder.Room[] rooms = _mapRoomFinder.FindRooms(_currentAlgorithm, floorCoordinatesInRooms).ToArray();
            foreach (MapRoomFinder.Room room in rooms)
            {
                AddOrMergeRoom(room.RoomCoordinates, room.RoomWalls, room.RoomType);
            }

            OnRoomsRefreshed?.Invoke();
        }

        /// <summary>
        /// Every existing room that shares at least one floor coordinate with the new room gets
        /// merged into it. The priority room is folded pairwise, with the existing room passed on
        /// the left, so a tie goes to the existing room.
        /// </summary>
        private void AddOrMergeRoom(GridFloorCoordinate[] roomCoordinates, DataWallSegmentPosition[] roomWalls, DataRoomType roomRoomType)
        {
            DataMapRoom newRoomData = CreateDataMapRoom(roomCoordinates, roomWalls, roomRoomType);
            DataMapRoom priorityRoom = newRoomData;

            // Discover any room it intersects
            HashSet<DataMapRoom> roomsToMerge = new HashSet<DataMapRoom>();
            // Example: the new room has 10 tiles and overlaps A (6 tiles) and B (12 tiles), none
            // touching the edge. The new room beats A, then B beats the new room, so the merged
            // room keeps B's ID and name.
            foreach (GridFloorCoordinate gridFloorCoordinate in roomCoordinates)
            {
                if (_mapRoomsByFloor.TryGetValue(gridFloorCoordinate, out DataMapRoom existingRoom))
                {
                    priorityRoom = GetPriorityRoom(existingRoom, priorityRoom);
                    roomsToMerge.Add(existingRoom);
                }
            }

            // Just add the room
            if (roomsToMerge.Count == 0)
            {
                // With no overlap, the new room keeps its own fresh GUID.
                AddRoom(newRoomData);
                return;
            }

            MergeRoom(roomsToMerge, newRoomData, priorityRoom);
        }

        /// <summary>
        /// The new room's floor and walls replace all the merged rooms. Only the ID and the name
        /// are taken from the priority room.
        /// </summary>
        private void MergeRoom(IEnumerable<DataMapRoom> roomsToMerge, DataMapRoom newRoomData, DataMapRoom priorityRoom)
        {
            // Remove rooms
            foreach (DataMapRoom roomToMerge in roomsToMerge)
            {
                // The old rooms must be removed first. Otherwise AddRoom would throw when it adds
                // the reused ID to _mapRoomsById.
                RemoveRoom(roomToMerge);
            }

            // Keep ID
            newRoomData.Id = priorityRoom.Id;
            newRoomData.Name = priorityRoom.Name;

            // Add new merged room
            AddRoom(newRoomData);
        }

        /// <summary>
        /// A room of type TouchesEdge always wins, with left checked first. Otherwise the room with
        /// more floor tiles wins, and a tie returns left.
        /// </summary>
        private DataMapRoom GetPriorityRoom(DataMapRoom left, DataMapRoom right)
        {
            // Touching Room Edge
            if (left.Type == DataRoomType.TouchesEdge)
            {
                return left;
            }

            if (right.Type == DataRoomType.TouchesEdge)
            {
                return right;
            }

            // Bigger Room
            return right.Floor.Count > left.Floor.Count ? right : left;
        }

        /// <summary>
        /// Adds the room to the list and to all three caches. The caller must make sure the ID is
        /// not already cached.
        /// </summary>
        private void AddRoom(DataMapRoom roomData)
        {
            _mapRoomData.Rooms.Add(roomData);
            _mapRoomsById.Add(roomData.Id, roomData);

            foreach (GridFloorCoordinate gridFloorCoordinate in roomData.Floor)
            {
                bool validKey = _mapRoomsByFloor.TryAdd(gridFloorCoordinate, roomData);
                if (!validKey)
                {
                    Debug.LogError($"Floor already belongs to another room! Floor Coordinate: {gridFloorCoordinate}, Existing Room ID: {_mapRoomsByFloor[gridFloorCoordinate].Id}, New Room ID: {roomData.Id}");
                }
            }

            foreach (var roomDataWall in roomData.Walls)
            {
                if (_mapRoomsByWall.TryGetValue(roomDataWall, out HashSet<DataMapRoom> rooms))
                {
                    // Add to existing wall segment
                    rooms.Add(roomData);
                }
                else
                {
                    // Create new entry
                    _mapRoomsByWall.Add(roomDataWall, new HashSet<DataMapRoom>() { roomData });
                }
            }
        }


        /// <summary>
        /// The array must have at least one entry, because index 0 seeds the Y range. Duplicate
        /// coordinates and walls collapse in the HashSets.
        /// </summary>
        private DataMapRoom CreateDataMapRoom(GridFloorCoordinate[] roomCoordinates, DataWallSegmentPosition[] roomWalls, DataRoomType roomType)
        {
            // Find Y Level
            int minYLevel = roomCoordinates[0].y;
            // Example: floor Y values of 2, 0 and 3 give a MinYFloor of 0 and a MaxYFloor of 3.
            int maxYLevel = minYLevel;
            foreach (GridFloorCoordinate gridFloorCoordinate in roomCoordinates)
            {
                minYLevel = Mathf.Min(gridFloorCoordinate.y, minYLevel);
                maxYLevel = Mathf.Max(gridFloorCoordinate.y, maxYLevel);
            }

            // Create Room
            DataMapRoom roomData = new DataMapRoom()
            {
                Id = Guid.NewGuid().ToString(),
                Floor = new HashSet<GridFloorCoordinate>(roomCoordinates),
                Walls = new HashSet<DataWallSegmentPosition>(roomWalls),
                Type = roomType,
                MinYFloor = minYLevel,
                MaxYFloor = maxYLevel
            };
            // Name is not set here, so a new room has no name until a merge copies one from the
            // priority room.
            return roomData;
        }

        private void RemoveRoom(DataMapRoom room)
        {
            // Remove from cache
            _mapRoomsById.Remove(room.Id);
            // Each of the room's coordinates is removed from the floor cache, whichever room that
            // entry currently points to.
            foreach (GridFloorCoordinate gridFloorCoordinate in room.Floor)
            {
                _mapRoomsByFloor.Remove(gridFloorCoordinate);
            }

            foreach (DataWallSegmentPosition wall in room.Walls)
            {
                if (_mapRoomsByWall.TryGetValue(wall, out HashSet<DataMapRoom> wallRooms))
                {
                    wallRooms.Remove(room);
                    if (wallRooms.Count == 0)
                    {
                        // The empty entry is removed, so TryGetRoomsByWall returns false for the
                        // wall instead of an empty array.
                        _mapRoomsByWall.Remove(wall);
                    }
                }
            }

            // Remove from list
            _mapRoomData.Rooms.Remove(room);
        }

        #endregion

        #region Events Subscription

        /// <summary>
        /// A refresh only happens when every added segment's bottom-left coordinate holds at least
        /// two wall segments. The first segment that fails this check stops the loop, and nothing
        /// is refreshed.
        /// </summary>
        private void OnWallSegmentsAdded(DataWallSegment[] wallSegmentsAdded)
        {
            if (!_autoRefreshRooms)
            {
                return;
            }

            HashSet<GridFloorCoordinate> floorCoordinatesInPotentialRooms = new HashSet<GridFloorCoordinate>();

            // If wall segment completes a wall, or adds one more wall to the full wall
            // Then it can only expand a room or split it in two
            bool wallCompleted = true;
            // The floor tiles on both sides of each qualifying segment become the seeds for the
            // room search.
            foreach (DataWallSegment wallSegmentAdded in wallSegmentsAdded)
            {
                DataWallSegmentPosition wallSegmentAddedPosition = wallSegmentAdded.Position;

                int wallCount = _mapWallManager.GridEntityWall.GetWallSegmentCountInCoordinate(wallSegmentAddedPosition.BottomLeftCoordinate);
                if (wallCount < 2)
                {
                    wallCompleted = false;
                    break;
                }

                GridFloorCoordinate[] floorCoordinates = GetFloorTilesAdjacentToWall(wallSegmentAddedPosition);
                foreach (GridFloorCoordinate floorCoordinate in floorCoordinates)
                {
                    floorCoordinatesInPotentialRooms.Add(floorCoordinate);
                }
            }

            if (wallCompleted)
            {
                RefreshRooms(floorCoordinatesInPotentialRooms.ToArray());
            }
        }

        /// <summary>
        /// For each removed segment, the floor on both sides is first taken out of its rooms, which
        /// may delete those rooms. The segment is then dropped from the wall sets. Finally, one
        /// search over all the gathered tiles rebuilds the rooms across the opened wall.
        /// </summary>
        private void OnWallSegmentsRemoved(DataWallSegment[] wallSegmentsRemoved)
        {
            if (!_autoRefreshRooms)
            {
                return;
            }

            HashSet<GridFloorCoordinate> floorCoordinatesInPotentialRooms = new HashSet<GridFloorCoordinate>();
            
            foreach (DataWallSegment dataWallSegment in wallSegmentsRemoved)
            {
                DataWallSegmentPosition position = dataWallSegment.Position;
                GridFloorCoordinate[] floorCoordinates = GetFloorTilesAdjacentToWall(position);
                foreach (GridFloorCoordinate floorCoordinate in floorCoordinates)
                {
                    floorCoordinatesInPotentialRooms.Add(floorCoordinate);
                }

                // GetFloorTilesAdjacentToWall always returns two entries, so both indices exist.
                RemoveFloorPairFromRoom(floorCoordinates[0], floorCoordinates[1]);

                if (_mapRoomsByWall.TryGetValue(position, out HashSet<DataMapRoom> rooms))
                {
                    foreach (DataMapRoom dataMapRoom in rooms)
                    {
                        dataMapRoom.Walls.Remove(position);
                        _mapRoomsByWall.Remove(position);
                    }
                }
            }

            RefreshRooms(floorCoordinatesInPotentialRooms.ToArray());
        }

        /// <summary>
        /// Example: three added tiles fill an array of six entries, each tile's own position
        /// followed by that position offset by GridCoordinate.down.
        /// </summary>
        private void OnFloorTilesAdded(DataFloorTile[] floorTilesAdded)
        {
            if (!_autoRefreshRooms)
            {
                return;
            }

            GridFloorCoordinate[] floorCoordinatesInRoom = new GridFloorCoordinate[floorTilesAdded.Length * 2];

            int c = 0;
            for (int i = 0; i < floorTilesAdded.Length; i++)
            {
                GridFloorCoordinate floorTileCoordinate = floorTilesAdded[i].Position;

                floorCoordinatesInRoom[c++] = floorTileCoordinate;
                floorCoordinatesInRoom[c++] = floorTileCoordinate + GridCoordinate.down;
            }

            RefreshRooms(floorCoordinatesInRoom);
        }

        /// <summary>
        /// Works like OnFloorTilesAdded, except that each pair is first detached from its rooms so
        /// the finder can rebuild them without the removed floor.
        /// </summary>
        private void OnFloorTilesRemoved(DataFloorTile[] floorTilesRemoved)
        {
            if (!_autoRefreshRooms)
            {
                return;
            }

            GridFloorCoordinate[] floorCoordinatesInRoom = new GridFloorCoordinate[floorTilesRemoved.Length * 2];

            int c = 0;
            for (int i = 0; i < floorTilesRemoved.Length; i++)
            {
                GridFloorCoordinate floorTileCoordinateTop = floorTilesRemoved[i].Position;
                GridFloorCoordinate floorTileCoordinateBottom = floorTileCoordinateTop + GridCoordinate.down;

                floorCoordinatesInRoom[c++] = floorTileCoordinateTop;
                floorCoordinatesInRoom[c++] = floorTileCoordinateBottom;

                RemoveFloorPairFromRoom(floorTileCoordinateTop, floorTileCoordinateBottom);
            }

            RefreshRooms(floorCoordinatesInRoom);
        }

        /// <summary>
        /// The two flags are worked out once for the pair and applied to both coordinates.
        /// removingTilePair is true when ground terrain sits at a corner of either coordinate.
        /// removingFloorTile is true when the floor manager reports a tile at either coordinate.
        /// </summary>
        private void RemoveFloorPairFromRoom(GridFloorCoordinate floorCoordinateA, GridFloorCoordinate floorCoordinateB)
        {
            bool removingTilePair = IsFloorCoordinateTerrain(floorCoordinateA) || IsFloorCoordinateTerrain(floorCoordinateB);
            bool removingFloorTile = _mapFloorManager.TryGetFloorTile(floorCoordinateA, out _) || _mapFloorManager.TryGetFloorTile(floorCoordinateB, out _);

            RemoveFloorFromRoom(floorCoordinateA, removingTilePair, removingFloorTile);
            RemoveFloorFromRoom(floorCoordinateB, removingTilePair, removingFloorTile);
        }

        /// <summary>
        /// Does nothing when the coordinate is not in any room.
        /// </summary>
        private void RemoveFloorFromRoom(GridFloorCoordinate floorCoordinate, bool removingTerrain, bool removingFloorTile)
        {
            if (_mapRoomsByFloor.TryGetValue(floorCoordinate, out DataMapRoom room))
            {
                // Remove floor from room that contains it
                room.Floor.Remove(floorCoordinate);
                // The coordinate always leaves its room. The whole room is deleted only when a
                // flag is set or no floor is left, and RefreshRooms later rebuilds whatever is
                // still enclosed.
                _mapRoomsByFloor.Remove(floorCoordinate);

                // Remove room if empty
                bool emptyRoom = room.Floor.Count == 0;
                if (removingTerrain || removingFloorTile || emptyRoom)
                {
                    RemoveRoom(room);
                }
            }
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Tests the four corners of the floor cell at the same Y. For example, floor (3, 1, 5)
        /// checks terrain at (3, 1, 5), (3, 1, 6), (4, 1, 5) and (4, 1, 6).
        /// </summary>
        private bool IsFloorCoordinateTerrain(GridFloorCoordinate coordinate)
        {
            // Check if Floor is underneath any terrain
            int tileYLevel = coordinate.y;

            int tileMinX = coordinate.x;
            int tileMinZ = coordinate.z;
            int tileMaxX = coordinate.x + 1;
            int tileMaxZ = coordinate.z + 1;

            if (CheckTerrainVerticalCrossing(_gridTerrain, new GridTerrainCoordinate(tileMinX, tileYLevel, tileMinZ))
                || CheckTerrainVerticalCrossing(_gridTerrain, new GridTerrainCoordinate(tileMinX, tileYLevel, tileMaxZ))
                || CheckTerrainVerticalCrossing(_gridTerrain, new GridTerrainCoordinate(tileMaxX, tileYLevel, tileMinZ))
                || CheckTerrainVerticalCrossing(_gridTerrain, new GridTerrainCoordinate(tileMaxX, tileYLevel, tileMaxZ)))
            {
                return true;
            }

            return false;
        }

        private bool CheckTerrainVerticalCrossing(GridTerrain gridTerrain, GridTerrainCoordinate terrainCoord)
        {
            // Terrain is tiled vertically
            // If Terrain exists in that position, and is of type Ground
            // Then its a crossing point
            if (gridTerrain.TryGetTileTerrain(terrainCoord, out TileTerrain tileTerrain))
            {
                // True only when a terrain tile exists at that position and its elevation type is
                // Ground. A missing tile counts as no crossing.
                if (tileTerrain.ElevationType == EnumTileElevationType.Ground)
                {
                    return true;
                }
            }

            return false;
        }

        private GridFloorCoordinate[] GetFloorTilesAdjacentToWall(DataWallSegmentPosition wallSegmentPosition)
        {
            // Wall coordinates are all relative to the Floor grid
            GridWallCoordinate coordinate = wallSegmentPosition.BottomLeftCoordinate;

            // Index 0 is the cell on the lower side of the wall and index 1 is the cell at the
            // wall coordinate itself.
            GridFloorCoordinate[] results = new GridFloorCoordinate[2];

            // Example: bottom-left (5, 0, 2) with a top-right X of 5 gives (4, 0, 2) and (5, 0,
            // 2). In the other branch, the same coordinate gives (5, 0, 1) and (5, 0, 2).
            if (wallSegmentPosition.TopRightCoordinate.x == coordinate.x) // Wall is in x-axis orientation
            {
                results[0] = new GridFloorCoordinate(coordinate.x - 1, coordinate.y, coordinate.z);
                results[1] = new GridFloorCoordinate(coordinate.x, coordinate.y, coordinate.z);
            }
            else // Wall is on the z-axis orientation
            {
                results[0] = new GridFloorCoordinate(coordinate.x, coordinate.y, coordinate.z - 1);
                results[1] = new GridFloorCoordinate(coordinate.x, coordinate.y, coordinate.z);
            }

            return results;
        }

        #endregion
    }
}
