/*
 * Converts positions between world space and five integer grids (terrain, terrain visual, entity,
 * wall and floor), and between those grids. It also lists the entity cells a tile or wall covers,
 * and the walls and floors that border one another. In X and Z, terrain and wall points sit on
 * whole world units, and world-to-grid conversion rounds to the nearest point; visual, floor and
 * entity cells start at their grid point, and conversion floors. Entity cells are a quarter unit
 * wide, so each terrain or floor side holds four. No method keeps state: each reads only constants
 * and offset tables, and NoAlloc variants write into an array the caller supplies, which must be
 * long enough.
 */
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Data.Definitions;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.WorldMap
{
    /// <summary>
    /// A faster alternative that does not suffer from issues that
    /// the accumulating nature of the <see cref="Transform"/> class has.
    /// </summary>
    public static class MapTransforms
    {
        /// <summary>
        /// Built from const fields declared below; consts are compile-time values, so this
        /// initializer sees them whatever the declaration order.
        /// </summary>
        public static readonly Vector3 SIZE_TERRAIN_GRID_XYZ = new(SIZE_TERRAIN_GRID_XZ, SIZE_TERRAIN_GRID_Y, SIZE_TERRAIN_GRID_XZ);
        public const float SIZE_TERRAIN_GRID_XZ = 1f;
        public const float SIZE_TERRAIN_GRID_Y = 0.8164987f;
        /// <summary>
        /// Each terrain tile side splits into four entity cells, giving the 16 cells per tile
        /// below.
        /// </summary>
        public const int NB_ENTITIES_TILE_PER_TERRAIN_SIDE = 4;
        public const int NB_ENTITIES_TILE_PER_TERRAIN_TILE = NB_ENTITIES_TILE_PER_TERRAIN_SIDE * NB_ENTITIES_TILE_PER_TERRAIN_SIDE;
        public const float SIZE_ENTITY_GRID_XZ = 0.25f;
        /// <summary>
        /// A quarter of a terrain level, so four entity layers stack in one terrain level, just as
        /// four cells span one side in X and Z.
        /// </summary>
        public const float SIZE_ENTITY_GRID_Y = SIZE_ENTITY_GRID_XZ * SIZE_TERRAIN_GRID_Y;
        public const int NB_TERRAINS_TILE_PER_WALL_SIDE_Y = 1;
        public const int NB_TERRAINS_TILE_PER_WALL_SIDE_XZ = 1;
        /// <summary>
        /// Walls reuse the terrain split: four entity cells per wall side in X and Z and four
        /// layers per wall level in Y.
        /// </summary>
        public const int NB_ENTITIES_TILE_PER_WALL_SIDE_XZ = NB_ENTITIES_TILE_PER_TERRAIN_SIDE;
        public const int NB_ENTITIES_TILE_PER_WALL_SIDE_Y = NB_ENTITIES_TILE_PER_TERRAIN_SIDE;
        public static readonly Vector3 SIZE_WALL_GRID_XYZ = new(SIZE_WALL_GRID_XZ, SIZE_WALL_GRID_Y, SIZE_WALL_GRID_XZ);
        public const float SIZE_WALL_GRID_XZ = 1f;
        public const float SIZE_WALL_GRID_Y = SIZE_TERRAIN_GRID_Y;
        public const int NB_ENTITIES_TILE_PER_FLOOR_SIDE = 4;
        public static readonly Vector3 SIZE_FLOOR_GRID_XYZ = new(SIZE_FLOOR_GRID_XZ, SIZE_FLOOR_GRID_Y, SIZE_FLOOR_GRID_XZ);
        public const float SIZE_FLOOR_GRID_XZ = 1f;
        public const float SIZE_FLOOR_GRID_Y = SIZE_TERRAIN_GRID_Y;
        public const float FLOOR_Y_OFFSET = SIZE_FLOOR_GRID_Y / 32f;
        /// <summary>
        /// With the current sizes, all four ratios evaluate to 1, so FloorToWallGrid and
        /// WallToFloorGrid return the indices unchanged.
        /// </summary>
        public const float FLOOR_TO_WALL_RATIO_XZ = SIZE_FLOOR_GRID_XZ / SIZE_WALL_GRID_XZ;
        public const float FLOOR_TO_WALL_RATIO_Y = SIZE_FLOOR_GRID_Y / SIZE_WALL_GRID_Y;
        public const float WALL_TO_FLOOR_RATIO_XZ = SIZE_WALL_GRID_XZ / SIZE_FLOOR_GRID_XZ;
        public const float WALL_TO_FLOOR_RATIO_Y = SIZE_WALL_GRID_Y / SIZE_FLOOR_GRID_Y;
        /// <summary>
        /// Added to Y before flooring, so a height a hair below a level boundary does not drop to
        /// the level beneath. For example, 0.8164986 becomes 0.8165086, which divides to just over
        /// 1 and floors to level 1.
        /// </summary>
        private const float PRECISION_POINT_OFFSET = 0.00001f;
        
        /// <summary>
        /// Visual cells that have a given terrain point as a corner: the cell on its +X/+Z side and
        /// the three reached by stepping back one in X, Z or both. This is the inverse of the next
        /// table.
        /// </summary>
        private static readonly GridCoordinate[] TERRAIN_VISUAL_NEIGHBOUR_OFFSETS = new[]
        {
            new GridCoordinate(0, 0, 0),
            new GridCoordinate(-1, 0, -1),
            new GridCoordinate(0, 0, -1),
            new GridCoordinate(-1, 0, 0),
        };
        /// <summary>
        /// Terrain points at the four corners of a visual cell. Visual cell x spans world [x, x+1)
        /// and terrain points sit on whole units, so the corners are x or x+1 combined with z or
        /// z+1.
        /// </summary>
        private static readonly GridCoordinate[] VISUAL_TERRAIN_NEIGHBOUR_OFFSETS = new GridCoordinate[]
        {
            new GridCoordinate(1, 0, 1),
            new GridCoordinate(0, 0, 0),
            new GridCoordinate(1, 0, 0),
            new GridCoordinate(0, 0, 1),
        };

        /// <summary>
        /// A 4 by 4 area whose single shape runs from the origin to (4,0,4); the literal 4 equals
        /// NB_ENTITIES_TILE_PER_TERRAIN_SIDE.
        /// </summary>
        public static readonly AreaShape TILE_TERRAIN_AREA_SHAPE = new AreaShape
        {
            Bounds = new GridCoordinate(4, 4),
            BoundShapes = new ShapeCoordinates[]
            {
                new ShapeCoordinates(GridCoordinate.zero, new GridCoordinate(4, 0, 4))
            }
        };
            
        /// <summary>
        /// Visual cells start on whole units, so X and Z simply floor (x 1.6 gives 1), and Y floors
        /// to the level that contains the height.
        /// </summary>
        public static GridTerrainVisualCoordinate WorldToTerrainVisualGrid(Vector3 posWorld)
        {
            var x = Mathf.FloorToInt(posWorld.x / SIZE_TERRAIN_GRID_XZ);
            var z = Mathf.FloorToInt(posWorld.z / SIZE_TERRAIN_GRID_XZ);
            var y = Mathf.FloorToInt((posWorld.y + PRECISION_POINT_OFFSET) / SIZE_TERRAIN_GRID_Y);
            return new GridTerrainVisualCoordinate(x, y, z);
        }

        /// <summary>
        /// Returns the XZ centre of the visual cell at the base of its level; for example, (2,1,3)
        /// gives (2.5, one level height, 3.5).
        /// </summary>
        public static Vector3 TerrainVisualGridToWorld(GridTerrainVisualCoordinate posOnTerrainGrid)
        {
            var x = SIZE_TERRAIN_GRID_XZ * posOnTerrainGrid.x + SIZE_TERRAIN_GRID_XZ / 2f;
            var y = SIZE_TERRAIN_GRID_Y * posOnTerrainGrid.y;
            var z = SIZE_TERRAIN_GRID_XZ * posOnTerrainGrid.z + SIZE_TERRAIN_GRID_XZ / 2f;
            return new Vector3(x, y, z);
        }
        
        /// <summary>
        /// Adding half a cell before flooring rounds to the nearest terrain point. For example, x
        /// 1.4 gives floor(1.9) = 1 and x 1.6 gives floor(2.1) = 2; Y rounds the same way, so level
        /// n covers heights from n-0.5 to n+0.5 levels.
        /// </summary>
        public static GridTerrainCoordinate WorldToTerrainGrid(this Vector3 posWorld)
        {
            var x = Mathf.FloorToInt((posWorld.x + SIZE_TERRAIN_GRID_XZ / 2f) / SIZE_TERRAIN_GRID_XZ);
            var z = Mathf.FloorToInt((posWorld.z + SIZE_TERRAIN_GRID_XZ / 2f) / SIZE_TERRAIN_GRID_XZ);
            var y = Mathf.FloorToInt((posWorld.y + PRECISION_POINT_OFFSET + SIZE_TERRAIN_GRID_Y / 2f) / SIZE_TERRAIN_GRID_Y);
            return new GridTerrainCoordinate(x, y, z);
        }

        /// <summary>
        /// Terrain points lie on multiples of the grid size, so scaling each axis inverts the
        /// rounding above; (2,1,3) maps to (2, one level height, 3).
        /// </summary>
        public static Vector3 TerrainGridToWorld(GridTerrainCoordinate posOnTerrainGrid) =>
            Vector3.Scale(posOnTerrainGrid.ToVector3(), SIZE_TERRAIN_GRID_XYZ);
        
        /// <summary>
        /// X and Z floor into quarter-unit cells (x 0.6 gives floor(2.4) = 2), while Y rounds to
        /// the nearest entity layer, as the terrain version does.
        /// </summary>
        public static GridEntitiesCoordinate WorldToTileEntityGrid(Vector3 worldPosition)
        {
            var x = Mathf.FloorToInt(worldPosition.x / SIZE_ENTITY_GRID_XZ);
            var z = Mathf.FloorToInt(worldPosition.z / SIZE_ENTITY_GRID_XZ);
            var y = Mathf.FloorToInt((worldPosition.y + PRECISION_POINT_OFFSET + SIZE_ENTITY_GRID_Y / 2f) / SIZE_ENTITY_GRID_Y);
            return new GridEntitiesCoordinate(x, y, z);
        }

        /// <summary>
        /// Returns the XZ centre of the cell at its layer's height; cell x 2 maps back to 0.625,
        /// which WorldToTileEntityGrid turns into 2 again.
        /// </summary>
        public static Vector3 EntityGridToWorld(GridEntitiesCoordinate gridPosition)
        {
            var posX = SIZE_ENTITY_GRID_XZ * gridPosition.x + SIZE_ENTITY_GRID_XZ / 2f;
            var posY = SIZE_ENTITY_GRID_Y * gridPosition.y;
            var posZ = SIZE_ENTITY_GRID_XZ * gridPosition.z + SIZE_ENTITY_GRID_XZ / 2f;
            return new Vector3(posX, posY, posZ);
        }
        
        /// <summary>
        /// Uses the same nearest-point rounding as WorldToTerrainGrid, because wall points also sit
        /// on whole units.
        /// </summary>
        public static GridWallCoordinate WorldToWallGrid(Vector3 posWorld)
        {
            var x = Mathf.FloorToInt((posWorld.x + SIZE_WALL_GRID_XZ / 2f) / SIZE_WALL_GRID_XZ);
            var z = Mathf.FloorToInt((posWorld.z + SIZE_WALL_GRID_XZ / 2f) / SIZE_WALL_GRID_XZ);
            var y = Mathf.FloorToInt((posWorld.y + PRECISION_POINT_OFFSET + SIZE_WALL_GRID_Y / 2f) / SIZE_WALL_GRID_Y);
            return new GridWallCoordinate(x, y, z);
        }

        public static Vector3 WallGridToWorld(GridWallCoordinate posOnWallGrid) =>
            Vector3.Scale(posOnWallGrid.ToVector3(), SIZE_WALL_GRID_XYZ);
        
        /// <summary>
        /// Floor cells start on whole units, so this floors exactly as WorldToTerrainVisualGrid
        /// does and differs only in the return type.
        /// </summary>
        public static GridFloorCoordinate WorldToFloorGrid(Vector3 posWorld)
        {
            var x = Mathf.FloorToInt(posWorld.x / SIZE_FLOOR_GRID_XZ);
            var z = Mathf.FloorToInt(posWorld.z / SIZE_FLOOR_GRID_XZ);
            var y = Mathf.FloorToInt((posWorld.y + PRECISION_POINT_OFFSET) / SIZE_FLOOR_GRID_Y);
            return new GridFloorCoordinate(x, y, z);
        }

        public static Vector3 FloorGridToWorld(GridFloorCoordinate posOnFloorGrid)
        {
            var x = SIZE_FLOOR_GRID_XZ * posOnFloorGrid.x + SIZE_FLOOR_GRID_XZ / 2f;
            var y = SIZE_FLOOR_GRID_Y * posOnFloorGrid.y;
            var z = SIZE_FLOOR_GRID_XZ * posOnFloorGrid.z + SIZE_FLOOR_GRID_XZ / 2f;
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Scaling by four gives the entity cell whose lower corner sits on the terrain point. That
        /// cell is the centre of the tile's block, which runs from 4n-2 to 4n+1, not its first
        /// cell.
        /// </summary>
        public static GridEntitiesCoordinate TerrainGridToEntitiesGrid(GridTerrainCoordinate posOnTerrainGrid)
        { 
            var posX = posOnTerrainGrid.x * NB_ENTITIES_TILE_PER_TERRAIN_SIDE;
            var posY = posOnTerrainGrid.y * NB_ENTITIES_TILE_PER_TERRAIN_SIDE;
            var posZ = posOnTerrainGrid.z * NB_ENTITIES_TILE_PER_TERRAIN_SIDE;

            return new GridEntitiesCoordinate(posX, posY, posZ);
        }

        /// <summary>
        /// Inverts that block layout: adding 2 shifts each block to start on a multiple of four
        /// before the floor division. Entity x -2 and x 1 both give terrain 0, and x 2 gives
        /// terrain 1; Y uses the same shift.
        /// </summary>
        public static GridTerrainCoordinate EntitiesGridToTerrainGrid(GridEntitiesCoordinate posOnTileGrid)
        { 
            var posX = Mathf.FloorToInt((posOnTileGrid.x + 2f) / 4f); // entityToTerrain displacement + entity to grid pos conversion
            var posY = Mathf.FloorToInt((posOnTileGrid.y + 2f) / 4f); // entityToTerrain displacement + entity to grid pos conversion
            var posZ = Mathf.FloorToInt((posOnTileGrid.z + 2f) / 4f); // entityToTerrain displacement + entity to grid pos conversion

            return new GridTerrainCoordinate(posX, posY, posZ);
        }

        public static GridEntitiesCoordinate[] TerrainTileEntitiesCoverage(
            GridTerrainCoordinate posOnTerrainGrid)
        {
            // Sized to the 16 entity cells of one terrain tile.
            var containedEntities = new GridEntitiesCoordinate[NB_ENTITIES_TILE_PER_TERRAIN_TILE];
            TerrainTileEntitiesCoverageNoAlloc(posOnTerrainGrid, ref containedEntities);
            return containedEntities;
        }

        /// <summary>
        /// The caller's array needs at least 16 entries; they are filled from index 0 in X-major
        /// order, all at Y = 4 × terrain y. For example, terrain (1,0,0) fills x 2..5 by z -2..1.
        /// </summary>
        public static void TerrainTileEntitiesCoverageNoAlloc(
            GridTerrainCoordinate posOnTerrainGrid, ref GridEntitiesCoordinate[] containedEntities)
        {
            var posX = posOnTerrainGrid.x * NB_ENTITIES_TILE_PER_TERRAIN_SIDE;
            var posY = posOnTerrainGrid.y * NB_ENTITIES_TILE_PER_TERRAIN_SIDE;
            var posZ = posOnTerrainGrid.z * NB_ENTITIES_TILE_PER_TERRAIN_SIDE;
            
            const int nbEntitiesPerGridRow = NB_ENTITIES_TILE_PER_TERRAIN_SIDE;
            // Subtracting 2 steps from the tile's centre cell to its first cell, matching the +2
            // in EntitiesGridToTerrainGrid.
            var startingPosX = posX - 2;
            var startingPosZ = posZ - 2;

            var i = 0;
            for (int x = 0; x < nbEntitiesPerGridRow; x++)
            {
                for (int z = 0; z < nbEntitiesPerGridRow; z++)
                {
                    containedEntities[i++] = new GridEntitiesCoordinate(startingPosX + x, posY, startingPosZ + z);
                }
            }
        }

        /// <summary>
        /// Turns an inclusive terrain range into the inclusive entity range it covers: X and Z
        /// become 4·min-2 and 4·max+1, while Y is only scaled by four. For example,
        /// (0,0,0)..(1,0,1) gives (-2,0,-2)..(5,0,5).
        /// </summary>
        public static void ConvertTerrainToEntityGridSize(GridCoordinate minGrid, GridCoordinate maxGrid, out GridCoordinate resultMinGrid, out GridCoordinate resultMaxGrid)
        {
            var terrainMinGrid = new GridTerrainCoordinate(minGrid);
            var terrainMaxGrid = new GridTerrainCoordinate(maxGrid);

            const int offset = 2;

            resultMinGrid = (GridCoordinate)TerrainGridToEntitiesGrid(terrainMinGrid);
            resultMinGrid = new GridCoordinate(resultMinGrid.x - offset, resultMinGrid.y, resultMinGrid.z - offset);
            
            resultMaxGrid = (GridCoordinate)TerrainGridToEntitiesGrid(terrainMaxGrid);
            // The -1 keeps the maximum inclusive, because the last cell of a tile's block is its
            // centre +1, not +2.
            resultMaxGrid = new GridCoordinate(resultMaxGrid.x + offset - 1, resultMaxGrid.y, resultMaxGrid.z + offset - 1);
        }

        public static GridTerrainCoordinate[] VisualGridTerrainNeighbours(GridTerrainVisualCoordinate posOnTerrainVisualGrid)
        {
            // Four terrain points, one per corner of the visual cell, in the order of
            // VISUAL_TERRAIN_NEIGHBOUR_OFFSETS.
            GridTerrainCoordinate[] result = new GridTerrainCoordinate[VISUAL_TERRAIN_NEIGHBOUR_OFFSETS.Length];

            for (int i = 0; i < VISUAL_TERRAIN_NEIGHBOUR_OFFSETS.Length; i++)
            {
                result[i] = new GridTerrainCoordinate((GridCoordinate)posOnTerrainVisualGrid + VISUAL_TERRAIN_NEIGHBOUR_OFFSETS[i]);
            }

            return result;
        }

        /// <summary>
        /// The caller's array needs at least four entries; it receives the same corners, in the
        /// same order, as VisualGridTerrainNeighbours.
        /// </summary>
        public static void VisualGridTerrainNeighboursNoAlloc(GridTerrainVisualCoordinate posOnTerrainVisualGrid, ref GridTerrainCoordinate[] neighbours)
        {
            for (int i = 0; i < VISUAL_TERRAIN_NEIGHBOUR_OFFSETS.Length; i++)
            {
                neighbours[i] = new GridTerrainCoordinate((GridCoordinate)posOnTerrainVisualGrid + VISUAL_TERRAIN_NEIGHBOUR_OFFSETS[i]);
            }
        }
        
        /// <summary>
        /// Returns the four visual cells that meet at this terrain point, in the order of
        /// TERRAIN_VISUAL_NEIGHBOUR_OFFSETS.
        /// </summary>
        public static GridTerrainVisualCoordinate[] TerrainGridVisualNeighbours(GridTerrainCoordinate posOnTerrainGrid)
        {
            GridTerrainVisualCoordinate[] result = new GridTerrainVisualCoordinate[TERRAIN_VISUAL_NEIGHBOUR_OFFSETS.Length];

            for (int i = 0; i < TERRAIN_VISUAL_NEIGHBOUR_OFFSETS.Length; i++)
            {
                result[i] = new GridTerrainVisualCoordinate((GridCoordinate)(posOnTerrainGrid + TERRAIN_VISUAL_NEIGHBOUR_OFFSETS[i]));
            }

            return result;
        }

        /// <summary>
        /// Floor and entity grids share an origin, so scaling by four gives the floor tile's first
        /// entity cell; floor (1,0,2) gives (4,0,8).
        /// </summary>
        public static GridEntitiesCoordinate FloorToEntityGrid(GridFloorCoordinate posOnFloorGrid)
        {
            var x = NB_ENTITIES_TILE_PER_FLOOR_SIDE * posOnFloorGrid.x;
            var y = NB_ENTITIES_TILE_PER_FLOOR_SIDE * posOnFloorGrid.y;
            var z = NB_ENTITIES_TILE_PER_FLOOR_SIDE * posOnFloorGrid.z;
            
            return new GridEntitiesCoordinate(x, y, z);
        }
        /// <summary>
        /// FloorToInt on a float division rounds toward negative infinity, so entity -1 lands in
        /// floor -1, whereas integer division would give 0.
        /// </summary>
        public static GridFloorCoordinate EntitiesGridToFloorGrid(GridEntitiesCoordinate posOnFloorGrid)
        {
            var x = Mathf.FloorToInt(posOnFloorGrid.x / 4f);
            var y = Mathf.FloorToInt(posOnFloorGrid.y / 4f);
            var z = Mathf.FloorToInt(posOnFloorGrid.z / 4f);
            
            return new GridFloorCoordinate(x, y, z);
        }
        /// <summary>
        /// Same layout as the terrain version but without the -2 shift; floor (1,0,0) fills x 4..7
        /// by z 0..3. The array needs at least 16 entries.
        /// </summary>
        public static void FloorTileEntitiesCoverageNoAlloc(
            GridFloorCoordinate posOnFloorGrid, ref GridEntitiesCoordinate[] containedEntities)
        {
            var posX = posOnFloorGrid.x * NB_ENTITIES_TILE_PER_FLOOR_SIDE;
            var posY = posOnFloorGrid.y * NB_ENTITIES_TILE_PER_FLOOR_SIDE;
            var posZ = posOnFloorGrid.z * NB_ENTITIES_TILE_PER_FLOOR_SIDE;
            
            var startingPosX = posX; // floor and entity grids share origin
            var startingPosZ = posZ; // floor and entity grids share origin

            var i = 0;
            for (int x = 0; x < NB_ENTITIES_TILE_PER_FLOOR_SIDE; x++)
            {
                for (int z = 0; z < NB_ENTITIES_TILE_PER_FLOOR_SIDE; z++)
                {
                    containedEntities[i++] = new GridEntitiesCoordinate(startingPosX + x, posY, startingPosZ + z);
                }
            }
        }

        public static GridEntitiesCoordinate[] WallGridEntitiesCoverage(DataWallSegmentPosition pos)
        {
            var bottomLeftCoordinate = pos.BottomLeftCoordinate;
            var topRightCoordinate = pos.TopRightCoordinate;
            
            var minX = bottomLeftCoordinate.x * NB_ENTITIES_TILE_PER_WALL_SIDE_XZ;
            // A wall segment is flat along X or Z: it covers the one row of entity cells it stands on.
            var maxX = Mathf.Max(topRightCoordinate.x * NB_ENTITIES_TILE_PER_WALL_SIDE_XZ, minX + 1);
            // Y gets no minimum width, so a segment whose corners share a Y yields an empty array.
            var minY = bottomLeftCoordinate.y * NB_ENTITIES_TILE_PER_WALL_SIDE_Y;
            var maxY = topRightCoordinate.y * NB_ENTITIES_TILE_PER_WALL_SIDE_Y;
            var minZ = bottomLeftCoordinate.z * NB_ENTITIES_TILE_PER_WALL_SIDE_XZ;
            var maxZ = Mathf.Max(topRightCoordinate.z * NB_ENTITIES_TILE_PER_WALL_SIDE_XZ, minZ + 1);
            
            // For example, corners (2,0,3) and (2,1,4) give X 8..9, Y 0..4 and Z 12..16, so the
            // array holds 1 × 4 × 4 = 16 cells.
            var arrayLength = (maxX - minX) * (maxY - minY) * (maxZ - minZ);

            var coordinates = new GridEntitiesCoordinate[arrayLength];

            var i = 0;
            for (int x = minX; x < maxX; x++)
            {
                for (int y = minY; y < maxY; y++)
                {
                    for (int z = minZ; z < maxZ; z++)
                    {
                        coordinates[i++] = new GridEntitiesCoordinate(x, y, z);
                    }
                }
            }

            return coordinates;
        }
        
        /// <summary>
        /// X and Z round to the nearest wall point, as for terrain; Y floors without the shift, so
        /// entity layers 0..3 belong to wall level 0.
        /// </summary>
        public static GridWallCoordinate EntitiesGridToWallGrid(GridEntitiesCoordinate pos)
        { 
            var posX = Mathf.FloorToInt((pos.x + 2f) / 4f); // entityToWall displacement + entity to grid pos conversion
            var posY = Mathf.FloorToInt(pos.y / 4f); // entity to grid pos conversion
            var posZ = Mathf.FloorToInt((pos.z + 2f) / 4f); // entityToWall displacement + entity to grid pos conversion

            return new GridWallCoordinate(posX, posY, posZ);
        }

        /// <summary>
        /// Floor cell n's lower corner is wall point n; with unit ratios, floor (3,2,5) gives wall
        /// (3,2,5).
        /// </summary>
        public static GridWallCoordinate FloorToWallGrid(
            GridFloorCoordinate floorCoordinate)
        {
            var toRealX = Mathf.FloorToInt(floorCoordinate.x * FLOOR_TO_WALL_RATIO_XZ);
            var toRealY = Mathf.FloorToInt(floorCoordinate.y * FLOOR_TO_WALL_RATIO_Y);
            var toRealZ = Mathf.FloorToInt(floorCoordinate.z * FLOOR_TO_WALL_RATIO_XZ);
            
            return new GridWallCoordinate(toRealX, toRealY, toRealZ);
        }

        /// <summary>
        /// The inverse of FloorToWallGrid; with unit ratios, each index carries over unchanged.
        /// </summary>
        public static GridFloorCoordinate WallToFloorGrid(
            GridWallCoordinate wallCoordinate)
        {
            var toRealX = Mathf.FloorToInt(wallCoordinate.x * WALL_TO_FLOOR_RATIO_XZ);
            var toRealY = Mathf.FloorToInt(wallCoordinate.y * WALL_TO_FLOOR_RATIO_Y);
            var toRealZ = Mathf.FloorToInt(wallCoordinate.z * WALL_TO_FLOOR_RATIO_XZ);
            
            return new GridFloorCoordinate(toRealX, toRealY, toRealZ);
        }

        public static DataWallSegmentPosition[] GetWallsAdjacentToFloor(
            GridFloorCoordinate floorCoordinate)
        {
            // Four entries, one wall segment per side of the tile.
            var floorWallArray = new DataWallSegmentPosition[4];

            GetWallsAdjacentToFloorNoAlloc(floorCoordinate, ref floorWallArray);

            return floorWallArray;
        }

        /// <summary>
        /// The caller's array needs at least four entries. Each segment runs from one XZ corner of
        /// the tile to an adjacent corner one level up: index 0 is the side at x, 1 the side at z,
        /// 2 the side at x+1 and 3 the side at z+1.
        /// </summary>
        public static void GetWallsAdjacentToFloorNoAlloc(
            GridFloorCoordinate floorCoordinate,
            ref DataWallSegmentPosition[] adjacentWallPositions)
        {
            var y = floorCoordinate.y;
            // Wall points at the tile's four XZ corners, all at the floor's level, since the floor
            // and wall grids share indices.
            var tileBottomLeft = new GridWallCoordinate(floorCoordinate.x, y, floorCoordinate.z);
            var tileTopLeft = new GridWallCoordinate(floorCoordinate.x, y, floorCoordinate.z + 1);
            var tileBottomRight = new GridWallCoordinate(floorCoordinate.x + 1, y, floorCoordinate.z);
            var tileTopRight = new GridWallCoordinate(floorCoordinate.x + 1, y, floorCoordinate.z + 1);

            adjacentWallPositions[0] = new DataWallSegmentPosition
            {
                BottomLeftCoordinate = tileBottomLeft, TopRightCoordinate = tileTopLeft + GridWallCoordinate.up
            };
            adjacentWallPositions[1] = new DataWallSegmentPosition
            {
                BottomLeftCoordinate = tileBottomLeft, TopRightCoordinate = tileBottomRight + GridWallCoordinate.up
            };
            adjacentWallPositions[2] = new DataWallSegmentPosition
            {
                BottomLeftCoordinate = tileBottomRight, TopRightCoordinate = tileTopRight + GridWallCoordinate.up
            };
            adjacentWallPositions[3] = new DataWallSegmentPosition
            {
                BottomLeftCoordinate = tileTopLeft, TopRightCoordinate = tileTopRight + GridWallCoordinate.up
            };
        }

        /// <summary>
        /// Returns the floor on the lower-coordinate side of the wall, at the bottom-left corner's
        /// level. EastWest steps back in X and any other facing steps back in Z, so a wall at
        /// (3,0,5) facing EastWest gives floor (2,0,5).
        /// </summary>
        public static GridFloorCoordinate GetFloorFacingWall(
            DataWallSegmentPosition wallSegmentPosition,
            WallFacing wallFacing)
        {
            var pos = wallSegmentPosition.BottomLeftCoordinate;
            var y = pos.y;
            var x = pos.x;
            var z = pos.z;
            if (wallFacing == WallFacing.EastWest)
            {
                x--;
            }
            else
            {
                z--;
            }

            return new GridFloorCoordinate(x, y, z);
        }
        
        public static GridFloorCoordinate[] GetFloorsAdjacentToWall(
            DataWallSegmentPosition wallSegmentPosition)
        {
            // Two entries: the tiles on either side of one segment.
            var floorWallArray = new GridFloorCoordinate[2];

            GetFloorsAdjacentToWallNoAlloc(wallSegmentPosition, ref floorWallArray);

            return floorWallArray;
        }
        /// <summary>
        /// Corners that share X mark a segment along Z, which separates floors x-1 and x; corners
        /// that share Z separate z-1 and z. Entry 0 is the lower side and entry 1 is the tile at
        /// the bottom-left corner, so (3,0,5)..(3,1,6) gives (2,0,5) and (3,0,5).
        /// </summary>
        public static void GetFloorsAdjacentToWallNoAlloc(
            DataWallSegmentPosition wallSegmentPosition,
            ref GridFloorCoordinate[] adjacentFloorTiles)
        {
            var bottomLeft = wallSegmentPosition.BottomLeftCoordinate;
            var topRight = wallSegmentPosition.TopRightCoordinate;
            
            var y = bottomLeft.y;
            var floor1X = bottomLeft.x;
            var floor2X = bottomLeft.x;
            if (bottomLeft.x == topRight.x)
            {
                floor1X--;
            }

            var floor1Z = bottomLeft.z;
            var floor2Z = bottomLeft.z;
            if (bottomLeft.z == topRight.z)
            {
                floor1Z--;
            }

            adjacentFloorTiles[0] = new GridFloorCoordinate(floor1X, y, floor1Z);
            adjacentFloorTiles[1] = new GridFloorCoordinate(floor2X, y, floor2Z);
        }
        
        /// <param name="posOnTileGrid">A coordinate in the entity grid.</param>
        /// <returns>The terrain coordinate that contains the given coordinate encoded as the coordinate of the lowest entity that the terrain covers.</returns>
        public static GridEntitiesCoordinate SnapToTerrainGrid(GridEntitiesCoordinate posOnTileGrid)
        {
            // Goes to the containing terrain tile, then back to that tile's first entity cell.
            // Entity x 5 gives terrain 1 and then x 2, the same result as x 2 through 4; Y is not
            // shifted back, so it lands on 4 × terrain y.
            var terrain = EntitiesGridToTerrainGrid(posOnTileGrid);
            var x = terrain.x * NB_ENTITIES_TILE_PER_TERRAIN_SIDE - 2;
            var y = terrain.y * NB_ENTITIES_TILE_PER_TERRAIN_SIDE;
            var z = terrain.z * NB_ENTITIES_TILE_PER_TERRAIN_SIDE - 2;
            return new GridEntitiesCoordinate(x, y, z);
        }
    }
}
