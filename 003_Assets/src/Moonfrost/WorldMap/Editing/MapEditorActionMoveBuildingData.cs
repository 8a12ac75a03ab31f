/*
 * Shifts every room of a building by a floor-grid offset, then has the building manager
 * recalculate buildings. Callers set the building and the delta, run ExecuteAction, and call
 * CleanUp to clear both. Each room's floor cells, vertical bounds and wall segments are rewritten
 * as new sets. Rooms whose id the room manager does not find are skipped.
 */
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using Moonfrost.WorldMap.Workers;
using CALVAREN;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing
{
    public class MapEditorActionMoveBuildingData : MapEditorAction
    {
        MapRoomManager _mapRoomManager;
        MapBuildingManager _mapBuildingManager;
        DataMapBuilding _building;
        /// <summary>
        /// Offset in floor-grid units applied to every floor cell; for each room it is converted to
        /// wall-grid units for the walls.
        /// </summary>
        GridFloorCoordinate _delta;

        public MapEditorActionMoveBuildingData(MapRoomManager mapRoomManager, MapBuildingManager mapBuildingManager)
        {
            _mapRoomManager = mapRoomManager;
            _mapBuildingManager = mapBuildingManager;
        }

        public void SetBuilding(DataMapBuilding building)
        {
            _building = building;
        }

        public void SetDelta(GridFloorCoordinate delta)
        {
            _delta = delta;
        }

        public void CleanUp()
        {
            _building = null;
            _delta = new GridFloorCoordinate();
        }

        public void ExecuteAction()
        {
            // With no building or no room ids nothing moves, but buildings are still recalculated
            // at the end.
            if (_building != null
                && _building.RoomIds != null)
            {
                foreach (string roomId in _building.RoomIds)
                {
                    if (_mapRoomManager.TryGetRoomById(roomId, out DataMapRoom room))
                    {
                        // Bounds start as the old bounds shifted by delta.y and are only widened
                        // by the moved floor cells, never narrowed. For example, MinYFloor 0 with
                        // delta.y 2 starts at 2, and a moved cell at y 1 lowers it to 1.
                        int minY = room.MinYFloor + _delta.y;
                        int maxY = room.MaxYFloor + _delta.y;


                        // Move floor:
                        HashSet<GridFloorCoordinate> newFloor = new HashSet<GridFloorCoordinate>();
                        foreach (GridFloorCoordinate coordinate in room.Floor)
                        {
                            GridFloorCoordinate newFloorCoordinate = coordinate + _delta;
                            newFloor.Add(coordinate + _delta);

                            minY = Mathf.Min(newFloorCoordinate.y, minY);
                            maxY = Mathf.Max(newFloorCoordinate.y, maxY);
                        }

                        room.Floor = newFloor;
                        room.MinYFloor = minY;
                        room.MaxYFloor = maxY;

                        // Move walls:
                        GridWallCoordinate delta = MapTransforms.FloorToWallGrid(_delta);
                        HashSet<DataWallSegmentPosition> newWalls = new HashSet<DataWallSegmentPosition>();
                        foreach (DataWallSegmentPosition wallSegment in room.Walls)
                        {
                            DataWallSegmentPosition newWallSegment = wallSegment.AddToAllCorners(delta);
                            newWalls.Add(newWallSegment);
                        }

                        room.Walls = newWalls;
                        _mapRoomManager.RebuildRoomCache();
                    }
                }
            }

            _mapBuildingManager.CalculateBuildings();
        }
    }
}
