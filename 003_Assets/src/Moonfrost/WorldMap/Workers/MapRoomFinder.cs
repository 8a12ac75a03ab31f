/*
 * Finds enclosed rooms on the map's floor grid by running a room-finding algorithm from seed floor
 * coordinates and wrapping each result in a Room. The public entry points map the enum to an
 * algorithm instance and then call private overloads. FindAllRooms gathers candidate floors from
 * walls and saved floor tiles. FindRooms seeds repeatedly from that set and removes each room's
 * cells so they are not seeded again. FindRoom runs one Execute and reads the algorithm's results.
 * One flood-fill instance is reused for every call, so its result properties are read straight
 * after each Execute.
 */
using System;
using System.Collections.Generic;
using CALVAREN;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Tiling;
using UnityEngine;
using UnityEngine.Assertions;

namespace Moonfrost.WorldMap.Workers
{
    public class MapRoomFinder
    {
        /// <summary>
        /// Result of one fill: the floor cells reached, the wall segments found next to them, and
        /// the classification the algorithm ended with.
        /// </summary>
        public class Room
        {
            public GridFloorCoordinate[] RoomCoordinates;
            public DataWallSegmentPosition[] RoomWalls;
            public DataRoomType RoomType;
        }
        
        private Map                 _map;
        /// <summary>
        /// The single instance handed out by GetRoomFinderAlgorithm; its result state is
        /// overwritten on each Execute.
        /// </summary>
        private MapRoomFinderNaiveFloodFill _naiveFloodFill;

        
        public MapRoomFinder(Map map)
        {
            _map = map;
            _naiveFloodFill = new(map);
        }


        public Room FindRoom(EnumRoomFinderAlgorithm algorithm, GridFloorCoordinate seed)
        {
            MapRoomFinderAlgorithm roomFinderAlgorithm = GetRoomFinderAlgorithm(algorithm);
            return FindRoom(roomFinderAlgorithm, seed);
        }

        /// <summary>
        /// Removes entries from floorsToCheck as it works, so the caller's set is empty when this
        /// returns.
        /// </summary>
        public List<Room> FindRooms(EnumRoomFinderAlgorithm algorithm, HashSet<GridFloorCoordinate> floorsToCheck)
        {
            MapRoomFinderAlgorithm roomFinderAlgorithm = GetRoomFinderAlgorithm(algorithm);
            return FindRooms(roomFinderAlgorithm, floorsToCheck);
        }
        
        public List<Room> FindAllRooms(EnumRoomFinderAlgorithm algorithm)
        {
            MapRoomFinderAlgorithm roomFinderAlgorithm = GetRoomFinderAlgorithm(algorithm);
            return FindAllRooms(roomFinderAlgorithm);
        }

        private Room FindRoom(MapRoomFinderAlgorithm algorithm, GridFloorCoordinate seed)
        {
            algorithm.Execute(seed);

            DataRoomType roomType = algorithm.RoomType;
            GridFloorCoordinate[] coordinates = algorithm.RoomCoordinates;
            // The seed is only rejected when it lies outside the map bounds, which leaves no
            // coordinates, so null here means an off-map seed.
            if (coordinates.Length == 0)
                return null;

            DataWallSegmentPosition[] walls = algorithm.RoomWalls;
            Room room = new Room()
            {
                RoomCoordinates = coordinates,
                RoomWalls = walls,
                RoomType = roomType
            };

            return room;
        }

        /// <summary>
        /// Loops until every candidate is used. Each pass seeds from an arbitrary remaining floor
        /// and removes every cell of the resulting room, so one enclosed area yields one Room
        /// rather than one per floor.
        /// </summary>
        private List<Room> FindRooms(MapRoomFinderAlgorithm algorithm, HashSet<GridFloorCoordinate> floorsToCheck)
        {
            List<Room> foundRooms = new List<Room>();
            
            while (floorsToCheck.Count > 0)
            {
                GridFloorCoordinate floorSeed = GetNextFloor(floorsToCheck);
                floorsToCheck.Remove(floorSeed);

                Room room = FindRoom(algorithm, floorSeed);
                if (room != null)
                {
                    //It's invalid now
                    foreach (GridFloorCoordinate roomFloorCoordinate in room.RoomCoordinates)
                    {
                        floorsToCheck.Remove(roomFloorCoordinate);
                    }

                    // Rooms classified TouchesEdge are dropped, though their cells were still
                    // removed above. Because the fill stops at the first off-map cell, such a room
                    // holds only part of its area, and its remaining floors can still seed further
                    // fills.
                    if (room.RoomType != DataRoomType.TouchesEdge)
                        foundRooms.Add(room);
                }
            }

            return foundRooms;
        }
        
        /// <summary>
        /// Candidate seeds are the floors MapTransforms reports next to each wall plus every saved
        /// floor tile; the HashSet merges floors found both ways.
        /// </summary>
        private List<Room> FindAllRooms(MapRoomFinderAlgorithm mapRoomFinderAlgorithm)
        {
            HashSet<GridFloorCoordinate> floorsToCheck = new();
            
            //Get floors from walls
            foreach (DataWallSegment wall in _map.Walls.GridEntityWall.GetAllSegments())
            {
                foreach (GridFloorCoordinate floorCoordinate in
                         MapTransforms.GetFloorsAdjacentToWall(wall.Position))
                {
                    floorsToCheck.Add(floorCoordinate);
                }
            }
            
            //Get floors already existing
            foreach (DataFloorTile floorTile in _map.Floor.GridFloorSaved.GetAll())
            {
                floorsToCheck.Add(floorTile.Position);
            }

            return FindRooms(mapRoomFinderAlgorithm, floorsToCheck);
        }

        /// <summary>
        /// Returns whichever element the HashSet enumerates first, so seed order is unspecified;
        /// the set must be non-empty, which FindRooms ensures.
        /// </summary>
        private static GridFloorCoordinate GetNextFloor(HashSet<GridFloorCoordinate> floorsToCheck)
        {
            using var enumerator = floorsToCheck.GetEnumerator();
            enumerator.MoveNext();
            return enumerator.Current;
        }

        /// <summary>
        /// Collects the coordinates in column x,z that have a saved floor tile, for y from minY
        /// inclusive to maxY exclusive.
        /// </summary>
        private GridFloorCoordinate[] GetFloorTilesAtXZ(int x, int z, int minY, int maxY)
        {
            List<GridFloorCoordinate> existingRooms = new();
            
            for (int y = minY; y < maxY; y++)
            {
                GridFloorCoordinate coord = new GridFloorCoordinate(x, y, z);
                if (_map.Floor.GridFloorSaved.TryGetFloorTile(coord, out _))
                {
                    existingRooms.Add(coord);
                }
            }

            return existingRooms.ToArray();
        }
        
        /// <summary>
        /// Given an x,z grid position, get the lowest entry point that a room can take on a bounding grid
        /// Goes to max y if no terrain
        /// </summary>
        private GridFloorCoordinate GetFloorTerrainCoordinate(int x, int z, GridCoordinate maxGrid)
        {
            // Get neighbours that could be in the way
            TileTerrain[] topTerrains = new TileTerrain[4];
            // Samples the column at x,z and the three columns one step towards +x, +z and both.
            topTerrains[0] = GetHighestTerrainOnY(x, z);
            topTerrains[1] = GetHighestTerrainOnY(x, z + 1);
            topTerrains[2] = GetHighestTerrainOnY(x + 1, z);
            topTerrains[3] = GetHighestTerrainOnY(x + 1, z + 1);

            int y = maxGrid.y;
            foreach (TileTerrain topTerrain in topTerrains)
            {
                if (topTerrain == null)
                    continue;
                
                // Example: columns with ground at y 3, 5 and 4 and one column with none give y =
                // 3; with no ground in any column y stays maxGrid.y.
                y = Math.Min(topTerrain.GridPos.y, y); //Choose the lowest height
            }
            return new GridFloorCoordinate(x, y, z);
        }
        
        /// <summary>
        /// Scans upward from the terrain's MinGrid.y and returns the first Ground tile, so the
        /// result is the lowest Ground tile in the column, or null if there is none.
        /// </summary>
        private TileTerrain GetHighestTerrainOnY(int x, int z)
        {
            GridTerrain terrain = _map.GridTerrain;
            
            for (int y = terrain.MinGrid.y; y <= terrain.MaxGrid.y; y++)
            {
                TileTerrain t = terrain[x, y, z];
                if (t == null)
                    continue;

                if (t.ElevationType == EnumTileElevationType.Ground)
                    return t;
            }

            return null;
        }

        /// <summary>
        /// Only NaiveFloodFill maps to an implementation; any other value, SpanFill included,
        /// throws ArgumentException.
        /// </summary>
        private MapRoomFinderAlgorithm GetRoomFinderAlgorithm(EnumRoomFinderAlgorithm algorithm)
        {
            if (algorithm == EnumRoomFinderAlgorithm.NaiveFloodFill)
                return _naiveFloodFill;
            
            throw new ArgumentException("Invalid algorithm");
        }


        public enum EnumRoomFinderAlgorithm
        {
            NaiveFloodFill = 0,
            SpanFill = 1
        }
    }
}
