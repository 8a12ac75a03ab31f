/*
 * Base for room-finding fills. A subclass grows a set of floor coordinates from a seed in
 * FillRoomCoordinates, and this class supplies the tests that decide which cells join the room and
 * which moves are blocked. Execute resets the shared state, runs the fill, then copies the
 * collected coordinates and walls into arrays exposed through the read-only properties. InsideRoom
 * classifies each cell and updates the room type as the fill runs. IsCrossingBoundary checks for a
 * floor, wall or terrain between two neighbouring cells. The room type starts as Inside;
 * InsideRoom can move it to Outside or TouchesEdge, and never replaces TouchesEdge with Outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Tiling;
using UnityEngine.Assertions;

namespace Moonfrost.WorldMap.Workers
{
    public abstract class MapRoomFinderAlgorithm
    {
        public GridFloorCoordinate[] RoomCoordinates
        {
            get { return _roomCoordinates; }
        }

        public DataWallSegmentPosition[] RoomWalls
        {
            get { return _roomWalls; }
        }

        public DataRoomType RoomType
        {
            get { return _roomType; }
        }

        /// <summary>
        /// Offsets to the terrain cell converted from a floor coordinate and its +x, +z and +x+z
        /// neighbours, used by HasFloorTerrain.
        /// </summary>
        private static readonly GridTerrainCoordinate[] _terrainNeighboursToCheck = new GridTerrainCoordinate[]
        {
            GridTerrainCoordinate.zero,
            GridTerrainCoordinate.right,
            GridTerrainCoordinate.forward,
            GridTerrainCoordinate.right + GridTerrainCoordinate.forward
        };

        /// <summary>
        /// Scratch buffer filled by GetWallsAdjacentToFloorNoAlloc, so GetTileType does not
        /// allocate for each cell.
        /// </summary>
        private DataWallSegmentPosition[] _roomWallsToCheckCache = new DataWallSegmentPosition[4];
        protected Map _map;
        /// <summary>
        /// Working set the subclass adds accepted cells to; Execute clears it before and after the
        /// fill, and GetTileType reads its count to tell the seed from later cells.
        /// </summary>
        protected HashSet<GridFloorCoordinate> _roomCoordinatesList = new HashSet<GridFloorCoordinate>();
        /// <summary>
        /// Wall segments collected by the subclass; Execute empties it after copying, so nothing
        /// carries over into the next fill.
        /// </summary>
        protected List<DataWallSegmentPosition> _roomWallList = new List<DataWallSegmentPosition>();
        protected DataRoomType _roomType;
        private                GridFloorCoordinate[]                _roomCoordinates;
        private                DataWallSegmentPosition[]            _roomWalls;

        protected MapRoomFinderAlgorithm(Map map)
        {
            _map = map;
        }

        public void Execute(GridFloorCoordinate seedCoordinate)
        {
            _roomCoordinatesList.Clear();
            _roomType = DataRoomType.Inside;

            FillRoomCoordinates(seedCoordinate);

            // ToArray gives each result its own arrays, so a later Execute does not change a Room
            // built from an earlier one.
            _roomCoordinates = _roomCoordinatesList.ToArray();
            _roomCoordinatesList.Clear();

            _roomWalls = _roomWallList.ToArray();
            _roomWallList.Clear();
        }

        protected abstract void FillRoomCoordinates(GridFloorCoordinate seedCoordinate);

        /// <summary>
        /// Decides whether a cell joins the room, given the direction stored with its stack element
        /// and the tile type of the cell that pushed it, and reports the cell's own type for the
        /// next pushes. Off-map cells fail and mark the room TouchesEdge, and any typed cell
        /// succeeds.
        /// </summary>
        protected bool InsideRoom(GridFloorCoordinate coordinate, EnumDirection direction, TileType previousTileType, out TileType tileType)
        {
            if (!InsideMap(coordinate))
            {
                tileType = TileType.None;
                _roomType = DataRoomType.TouchesEdge;
                return false;
            }

            tileType = GetTileType(coordinate, direction);

            if (tileType == TileType.None)
            {
                //To allow for enclosed areas, we never end the flood fill at the initial call, but only check for touching edge
                if (direction == EnumDirection.None)
                    return true;

                // A horizontal step from a Floor cell into an empty cell means the area opens
                // sideways onto space with no floor.
                if ((direction == EnumDirection.Right ||
                     direction == EnumDirection.Back ||
                     direction == EnumDirection.Left ||
                     direction == EnumDirection.Forward)
                    && previousTileType == TileType.Floor && _roomType != DataRoomType.TouchesEdge)
                    _roomType = DataRoomType.Outside; //Still could've already been touching edge, which has precendence

                return false;
            }

            return true;
        }

        /// <summary>
        /// Although not explicit, this method expect the max grid to be on the edge
        /// !Face value conversion
        /// </summary>
        private bool InsideMap(GridFloorCoordinate floorCoordinate)
        {
            GridCoordinate min = _map.Data.MinGrid;
            GridCoordinate max = _map.Data.MaxGrid;

            // Lower bound inclusive, upper bound exclusive, using GridCoordinate's comparison
            // operators on the converted coordinate.
            return (GridCoordinate)floorCoordinate >= min && (GridCoordinate)floorCoordinate < max;
        }

        /// <summary>
        /// Checks in order of cost: saved floor, saved floor directly above, ground-only terrain,
        /// and, for vertical moves, a wall segment beside the cell. The first match wins, and None
        /// means nothing was found.
        /// </summary>
        private TileType GetTileType(GridFloorCoordinate coordinate, EnumDirection direction)
        {
            MapFloorManager floor = _map.Floor;

            //Less costly
            if (floor.GridFloorSaved.TryGetFloorTile(coordinate, out _))
                return TileType.Floor;

            GridFloorCoordinate ceilingCoord = new(coordinate.x, coordinate.y + 1, coordinate.z);
            // Skipped for the seed, while the working set is still empty, so a seed under a floor
            // is not typed Ceiling.
            if (_roomCoordinatesList.Count > 0 && floor.GridFloorSaved.TryGetFloorTile(ceilingCoord, out _))
                return TileType.Ceiling;

            //Terrain needed because some tiles have no floor
            if (HasFloorTerrain(coordinate))
                return TileType.Terrain;

            // Walls give a cell a type only when it was reached vertically; horizontal moves are
            // stopped by IsCrossingWalls instead.
            if (direction == EnumDirection.Up || direction == EnumDirection.Down)
            {
                IGridWallRead gridWalls = _map.Walls.GridEntityWall;
                MapTransforms.GetWallsAdjacentToFloorNoAlloc(coordinate, ref _roomWallsToCheckCache);

                foreach (DataWallSegmentPosition wallPosition in _roomWallsToCheckCache)
                {
                    if (gridWalls.TryGetWallSegmentPosition(wallPosition, out DataWallSegment _))
                    {
                        return TileType.Wall;
                    }
                }
            }

            return TileType.None;
        }

        /// <summary>
        /// True when at least one of the four sampled terrain cells exists and none of the existing
        /// ones has Air or None elevation. One Air or None cell returns false at once, and no
        /// terrain at all also gives false.
        /// </summary>
        private bool HasFloorTerrain(GridFloorCoordinate floorCoordinate)
        {
            bool hasFloorTerrain = false;

            GridTerrain terrain = _map.GridTerrain;
            GridTerrainCoordinate terrainCoordinate = new(floorCoordinate);

            foreach (GridTerrainCoordinate neighbourOffset in _terrainNeighboursToCheck)
            {
                GridTerrainCoordinate neighbourCoordinate = terrainCoordinate + neighbourOffset;
                if (terrain.TryGetTileTerrain(neighbourCoordinate, out TileTerrain t))
                {
                    hasFloorTerrain = true;
                    if (t.ElevationType == EnumTileElevationType.Air || t.ElevationType == EnumTileElevationType.None)
                        return false;
                }
            }

            return hasFloorTerrain;
        }

        /// <summary>
        /// The fill calls this with the neighbour cell and the direction pointing back to the cell
        /// it came from, and it reports whether something separates the two. Vertical directions
        /// test floors and overhead ground; horizontal ones test wall segments and terrain walls.
        /// </summary>
        protected bool IsCrossingBoundary(GridFloorCoordinate coordinate, EnumDirection direction)
        {
            if (direction == EnumDirection.None)
                return false;

            //Arch
            if (direction.HasFlag(EnumDirection.Up) || direction.HasFlag(EnumDirection.Down))
            {
                if (IsCrossingFloors(coordinate, direction))
                    return true;

                if (IsCrossingTerrainVertical(coordinate, direction))
                    return true;
            }
            else
            {
                if (IsCrossingWalls(coordinate, direction))
                    return true;

                if (IsCrossingTerrainHorizontal(coordinate, direction))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the one-cell-wide, one-level-high segment on the side of the coordinate that
        /// faces the direction, and asks the wall grid for it. Example: (2,0,5) with Right gives
        /// corners (3,0,5) and (3,1,6), the side shared with (3,0,5).
        /// </summary>
        private bool IsCrossingWalls(GridFloorCoordinate coordinate, EnumDirection direction)
        {
            int y = coordinate.y;
            int minWallHeightIndex = y;
            int maxWallHeightIndex = y + 1;
            int minX, minZ, maxX, maxZ;

            switch (direction)
            {
                case EnumDirection.Left:
                    minX = maxX = coordinate.x;
                    minZ = coordinate.z;
                    maxZ = coordinate.z + 1;
                    break;
                case EnumDirection.Right:
                    minX = maxX = coordinate.x + 1;
                    minZ = coordinate.z;
                    maxZ = coordinate.z + 1;
                    break;
                case EnumDirection.Back:
                    minZ = maxZ = coordinate.z;
                    minX = coordinate.x;
                    maxX = coordinate.x + 1;
                    break;
                case EnumDirection.Forward:
                    minZ = maxZ = coordinate.z + 1;
                    minX = coordinate.x;
                    maxX = coordinate.x + 1;
                    break;
                default:
                    throw new Exception("Invalid direction");
            }

            IGridWallRead gridWalls = _map.Walls.GridEntityWall;
            DataWallSegmentPosition wallPosition = new DataWallSegmentPosition()
            {
                BottomLeftCoordinate = new(minX, minWallHeightIndex, minZ),
                TopRightCoordinate = new(maxX, maxWallHeightIndex, maxZ)
            };
            return gridWalls.TryGetWallSegmentPosition(wallPosition, out _);
        }

        /// <summary>
        /// Up tests the floor tile one level above the coordinate, and Down tests its own level.
        /// From a cell at y=2, the cell above is checked with Down at y=3 and the cell below with
        /// Up at y=2, so both test the floor at the higher of the two levels.
        /// </summary>
        private bool IsCrossingFloors(GridFloorCoordinate coordinate, EnumDirection direction)
        {
            MapFloorManager floor = _map.Floor;

            int y;
            if (direction == EnumDirection.Up)
                y = coordinate.y + 1;
            else if (direction == EnumDirection.Down)
                y = coordinate.y;
            else
                throw new Exception("Invalid direction");

            GridFloorCoordinate floorCoordToCheck = new(coordinate.x, y, coordinate.z);
            return floor.GridFloorSaved.TryGetFloorTile(floorCoordToCheck, out _);
        }

        /// <summary>
        /// Only Up reaches the terrain test. It looks one level above the coordinate at the four
        /// columns spanning x..x+1 and z..z+1, and reports a crossing only if all four hold Ground.
        /// In the fill, Up is stored on the cell below the current one, so this checks the ground
        /// at the current level.
        /// </summary>
        private bool IsCrossingTerrainVertical(GridFloorCoordinate coordinate, EnumDirection direction)
        {
            // We only really want to check for ceilings (eg: caves)
            if (direction == EnumDirection.Down)
                return false;

            GridTerrain gridTerrain = _map.GridTerrain;

            int y = coordinate.y + 1; //We check the Terrain directly on top of the rooms, looking for elevations that would prevent the current structure from being in a bubble
            int minX = coordinate.x;
            int minZ = coordinate.z;
            int maxX = coordinate.x + 1;
            int maxZ = coordinate.z + 1;

            if (CheckTerrainVerticalCrossing(gridTerrain, new(minX, y, minZ)) &&
                CheckTerrainVerticalCrossing(gridTerrain, new(minX, y, maxZ)) &&
                CheckTerrainVerticalCrossing(gridTerrain, new(maxX, y, minZ)) &&
                CheckTerrainVerticalCrossing(gridTerrain, new(maxX, y, maxZ)))
            {
                return true;
            }

            return false;
        }

        private static bool CheckTerrainVerticalCrossing(GridTerrain gridTerrain, GridTerrainCoordinate terrainCoord)
        {
            if (gridTerrain.TryGetTileTerrain(terrainCoord, out TileTerrain t) &&
                t.ElevationType == EnumTileElevationType.Ground)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Narrows the cell's x/z span to the side that faces the direction, and requires terrain
        /// with Wall elevation at both ends of that side. Example: Forward on (2,0,5) checks
        /// (2,0,6) and (3,0,6).
        /// </summary>
        private bool IsCrossingTerrainHorizontal(GridFloorCoordinate coordinate, EnumDirection direction)
        {
            GridTerrain gridTerrain = _map.GridTerrain;

            int y = coordinate.y;
            int minX = coordinate.x;
            int minZ = coordinate.z;
            int maxX = coordinate.x + 1;
            int maxZ = coordinate.z + 1;

            switch (direction)
            {
                case EnumDirection.Left:
                    minX = maxX = coordinate.x;
                    break;
                case EnumDirection.Right:
                    minX = maxX = coordinate.x + 1;
                    break;
                case EnumDirection.Back:
                    minZ = maxZ = coordinate.z;
                    break;
                case EnumDirection.Forward:
                    minZ = maxZ = coordinate.z + 1;
                    break;
                default:
                    throw new ArgumentException("Invalid direction");
            }

            if (CheckTerrainHorizontalCrossing(gridTerrain, new(minX, y, minZ)) &&
                CheckTerrainHorizontalCrossing(gridTerrain, new(maxX, y, maxZ)))
            {
                return true;
            }

            return false;
        }

        private bool CheckTerrainHorizontalCrossing(GridTerrain gridTerrain, GridTerrainCoordinate terrainCoord)
        {
            //Looking for walls
            if (gridTerrain.TryGetTileTerrain(terrainCoord, out TileTerrain t) &&
                t.ElevationType == EnumTileElevationType.Wall)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Type reported by GetTileType and carried to neighbours as their previous type; None
        /// marks a cell that only the seed may join the room as.
        /// </summary>
        protected enum TileType
        {
            None = 0,
            Floor = 1,
            Terrain = 2,
            Ceiling = 3,
            Wall = 4
        }
    }
}
