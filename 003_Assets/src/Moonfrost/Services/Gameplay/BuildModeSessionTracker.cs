/*
 * Records the floors, walls and doors placed during one build session so they can be queried,
 * removed or enumerated, and BuildModeService clears it on exit. Floors and walls are keyed by
 * grid position and doors are kept in a set, so each position or door is held at most once.
 */
using Moonfrost.Items;
using Moonfrost.WorldMap.Data;
using System.Collections.Generic;
using CALVAREN.WorldMap.Grid.Coordinates;

namespace Moonfrost.Services.Gameplay
{
    public class BuildModeSessionTracker
    {
        Dictionary<GridFloorCoordinate, DataFloorTile> _floors = new();
        Dictionary<DataWallSegmentPosition, DataWallSegment> _walls = new();
        HashSet<DoorItem> _doors = new();

        public void AddFloorsPlaced(IEnumerable<DataFloorTile> floorTiles)
        {
            foreach (var floorTile in floorTiles)
            {
                // TryAdd keeps the first tile for a position, so a later tile at the same
                // coordinate is ignored rather than replacing it.
                _floors.TryAdd(floorTile.Position, floorTile);
            }
        }

        public void AddWallsPlaced(IEnumerable<DataWallSegment> wallPositions)
        {
            foreach (var wallPosition in wallPositions)
            {
                // Follows the same first-wins rule as floors, keyed by wall segment position.
                _walls.TryAdd(wallPosition.Position, wallPosition);
            }
        }
        
        /// <summary>
        /// Adding a door that is already present has no effect.
        /// </summary>
        public void AddDoorPlaced(DoorItem door) => _doors.Add(door);

        public bool TryGetAddedWall(DataWallSegmentPosition wallSegmentPosition, out DataWallSegment dataWallSegment)
        {
            return _walls.TryGetValue(wallSegmentPosition, out dataWallSegment);
        }

        public bool TryGetAddedFloor(GridFloorCoordinate floorCoordinate, out DataFloorTile floorTile)
        {
            return _floors.TryGetValue(floorCoordinate, out floorTile);
        }

        public bool IsDoorAdded(DoorItem doorItem) => _doors.Contains(doorItem);

        /// <summary>
        /// Removing a position that was never recorded does nothing.
        /// </summary>
        public void RemoveWallPlaced(DataWallSegmentPosition wallSegmentPosition)
        {
            _walls.Remove(wallSegmentPosition);
        }

        public void RemoveFloorPlaced(GridFloorCoordinate floorCoordinate)
        {
            _floors.Remove(floorCoordinate);
        }
        
        public void RemoveDoorPlaced(DoorItem doorItem) => _doors.Remove(doorItem);

        /// <summary>
        /// Returns the dictionary's live value view, not a copy, so changing the tracker while
        /// enumerating it throws.
        /// </summary>
        public IEnumerable<DataFloorTile> GetAddedFloors() => _floors.Values;

        public IEnumerable<DataWallSegment> GetAddedWalls() => _walls.Values;

        public IEnumerable<DoorItem> GetAddedDoors() => _doors;

        public void Clear()
        {
            _floors.Clear();
            _walls.Clear();
            _doors.Clear();
        }

    }
}
