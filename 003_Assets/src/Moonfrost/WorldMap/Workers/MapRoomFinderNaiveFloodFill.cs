/*
 * Finds a room with a depth-first flood fill over floor coordinates, driven by an explicit stack
 * instead of recursion. Each popped element carries a cell, the direction back to the cell that
 * pushed it, and that cell's tile type. The base class's InsideRoom decides whether the cell joins
 * the room, and IsCrossingBoundary in TryPushElement stops pushes across floors, walls or terrain.
 * Accepted cells and the wall segments next to them go into the base class's working collections,
 * which Execute turns into results.
 */
using System;
using System.Collections.Generic;
using CALVAREN;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap.Grid;
using UnityEngine.Assertions;

namespace Moonfrost.WorldMap.Workers
{
    public class MapRoomFinderNaiveFloodFill : MapRoomFinderAlgorithm
    {
        public MapRoomFinderNaiveFloodFill(Map map) : base(map)
        {
        }

        protected override void FillRoomCoordinates(GridFloorCoordinate seedCoordinate)
        {
            // Visited is keyed on the whole element, so a cell is evaluated again when reached
            // from another direction or tile type. A cell rejected from one side may still join
            // from another, while the room-set check below stops accepted cells from being
            // processed twice.
            HashSet<FillStackElement> visited = new HashSet<FillStackElement>();
            Stack<FillStackElement> stack = new Stack<FillStackElement>();
            stack.Push(new FillStackElement(seedCoordinate, EnumDirection.None, TileType.None));

            DataWallSegmentPosition[] roomWallsToCheckCache = new DataWallSegmentPosition[4];
            while (stack.TryPop(out FillStackElement currentElement))
            {
                GridFloorCoordinate currentCoordinate = currentElement.FloorCoordinate;
                EnumDirection currentDirection = currentElement.Direction;
                TileType currentTileType = currentElement.PreviousTileType;
                
                if (_roomCoordinatesList.Contains(currentCoordinate))
                    continue;

                if (visited.Contains(currentElement))
                    continue;
                visited.Add(currentElement);

                TileType tileType;
                if (!InsideRoom(currentCoordinate, currentDirection, currentTileType, out tileType))
                {
                    continue;
                }

                _roomCoordinatesList.Add(currentCoordinate);

                // Stops the fill at the first off-map cell, which MapRoomFinder does not keep as a
                // room; the cells gathered so far are still returned.
                if (_roomType == DataRoomType.TouchesEdge)
                {
                    return;
                }

                //Add Walls
                IGridWallRead gridWalls = _map.Walls.GridEntityWall;
                // Every existing wall segment around an accepted cell is recorded, whatever
                // direction the cell was reached from.
                MapTransforms.GetWallsAdjacentToFloorNoAlloc(currentCoordinate, ref roomWallsToCheckCache);
                
                foreach (DataWallSegmentPosition wallPosition in roomWallsToCheckCache)
                {
                    if (gridWalls.TryGetWallSegmentPosition(wallPosition, out DataWallSegment _))
                    {
                        _roomWallList.Add(wallPosition);
                    }
                }

                GridFloorCoordinate up = currentCoordinate + GridFloorCoordinate.up;
                GridFloorCoordinate down = currentCoordinate + GridFloorCoordinate.down;
                //Flood order is important to make the _roomType preference work - Think about if the room is TouchesEdge but also Outside
                if (tileType != TileType.Wall)
                {
                    GridFloorCoordinate left = currentCoordinate + GridFloorCoordinate.left;
                    GridFloorCoordinate right = currentCoordinate + GridFloorCoordinate.right;
                    GridFloorCoordinate forward = currentCoordinate + GridFloorCoordinate.forward;
                    GridFloorCoordinate back = currentCoordinate + GridFloorCoordinate.back;
                    
                    // Each neighbour is stored with the direction pointing back at the current
                    // cell, for example the left neighbour gets Right, which is what
                    // IsCrossingBoundary needs to find the shared side.
                    TryPushElement(stack, currentDirection, left, EnumDirection.Right, tileType);
                    TryPushElement(stack, currentDirection, right, EnumDirection.Left, tileType);
                    TryPushElement(stack, currentDirection, forward, EnumDirection.Back, tileType);
                    TryPushElement(stack, currentDirection, back, EnumDirection.Forward, tileType);
                }

                TryPushElement(stack, currentDirection, up, EnumDirection.Down, tileType);
                TryPushElement(stack, currentDirection, down, EnumDirection.Up, tileType);
            }
        }
        
        private void  TryPushElement(Stack<FillStackElement> stack, EnumDirection currentDirection,
            GridFloorCoordinate currentCoordinate, EnumDirection nextDirection, TileType tileType)
        {
            // Example: an element that arrived with Right was pushed as the left neighbour of its
            // pusher. Its own right neighbour, the pusher, gets Left and is skipped when
            // GetOppositeFrom(Right) is Left.
            if (InfoDirection.GetOppositeFrom(currentDirection) == nextDirection)
                return; //No need to double back

            if (IsCrossingBoundary(currentCoordinate, nextDirection))
                return; //Do not fill outside the room, although there could be concealed areas

            stack.Push(new(currentCoordinate, nextDirection, tileType));
        }

        /// <summary>
        /// Equals and GetHashCode compare all three fields, so the visited set tells apart the same
        /// cell reached in different ways.
        /// </summary>
        private struct FillStackElement
        {
            public GridFloorCoordinate FloorCoordinate;
            public EnumDirection Direction;
            public TileType PreviousTileType;

            public FillStackElement(GridFloorCoordinate floorCoordinate, EnumDirection direction, TileType previousTileType)
            {
                FloorCoordinate = floorCoordinate;
                Direction = direction;
                PreviousTileType = previousTileType;
            }

            
            public override bool Equals(object obj)
            {
                if (obj is FillStackElement fillStackElement)
                {
                    return FloorCoordinate == fillStackElement.FloorCoordinate && Direction == fillStackElement.Direction && PreviousTileType == fillStackElement.PreviousTileType;
                }
                return false;
            }

            public override int GetHashCode()
            {
                return HashCode.Combine(FloorCoordinate, Direction, PreviousTileType);
            }
        }
    }
}
