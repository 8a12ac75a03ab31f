/*
 * Builds and owns the runtime world map: a terrain grid plus a finer entity grid, with floor,
 * wall, room, building, doodad and visibility managers hung off it, and answers spatial queries
 * that turn world positions or entity-grid coordinates into terrain areas, containers, surfaces,
 * floors and walls. Setup is two-phase: SetDependencies must run first to create and wire the
 * managers, then InitMapAsync fills them from a DataMap in a fixed order. ReloadData and
 * SetGridSize later re-apply the stored DataMap through the same managers. Most queries convert
 * between grids with MapTransforms before indexing either grid.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.AudioSystem;
using Moonfrost.CameraService;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using Moonfrost.Tags;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Serialization;
using Moonfrost.WorldMap.Tiling;
using Moonfrost.WorldMap.Visibility;
using CALVAREN;
using CALVAREN.Items.Data;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Moonfrost.WorldMap
{
    /// <summary>
    /// Acts as the ISpaceOwner for the Space objects it creates, which pass this map back in as
    /// their owner.
    /// </summary>
    public class Map : MonoBehaviour, ISpaceOwner
    {
        /// <summary>
        /// Static handle to the most recently awakened Map; each Awake overwrites it, so with
        /// several maps alive it points only at the last one.
        /// </summary>
        public static Map LatestMapCreated;

        /// <summary>
        /// Designer-assigned settings asset; its TotalViewSize backs WorldRect, and the doodad
        /// spawn in InitMapAsync reads it too.
        /// </summary>
        [Header("Settings")] [SerializeField] [UnityEngine.Serialization.FormerlySerializedAs("InfoMap")]
        private InfoMap _infoMap;

        [Header("Debug")] public GameObject badTerrainPrefab;
        /// <summary>
        /// Created with the map, unlike the entity, room and building managers, but only gets its
        /// object host inside InitMapAsync before doodads spawn.
        /// </summary>
        private Workers.Doodads.MapDoodadManager _doodadManager = new();
        private GridTerrain _gridTerrain;
        private IInfoTerrainDataLoader _terrainDataLoader;
        private IInfoTileDataLoader _tileDataLoader;
        private MapEntityManager _mapEntityManager;
        /// <summary>
        /// The floor and wall managers exist from construction, while the others are created lazily
        /// in SetDependencies; either way they are only usable after SetDependencies has injected
        /// their collaborators.
        /// </summary>
        private Workers.MapFloorManager _mapFloorManager = new();
        private Workers.MapRoomManager _mapRoomManager;
        private Workers.MapWallManager _mapWallManager = new();
        private Workers.MapBuildingManager _mapBuildingManager;
        private MapVisibilityController _visibilityController;
        private MapSerialization _mapSerialization;
        private AudioManager _audioManager;

        public InfoMap InfoMap => _infoMap;
        public DataMap Data => _dataMap;

        /// <summary>
        /// Scene-assigned parent objects for items, walls, floor and doodads; SetDependencies and
        /// InitMapAsync dereference it, so it must be set in the inspector.
        /// </summary>
        [field: SerializeField] public MapObjectHosts MapObjectHosts { get; private set; }

        public WorldRect WorldRect => _infoMap.TotalViewSize;

        public GridTerrainVisual GridTerrainVisual => _gridTerrain.GridTerrainVisual;
        public GridTerrain GridTerrain => _gridTerrain;
        public GridEntities GridEntities => _mapEntityManager.GridEntities;

        public MapEntityManager Entities => _mapEntityManager;
        public Workers.MapWallManager Walls => _mapWallManager;
        public Workers.MapFloorManager Floor => _mapFloorManager;
        public Workers.Doodads.MapDoodadManager Doodads => _doodadManager;
        public Workers.MapBuildingManager Buildings => _mapBuildingManager;
        public Workers.MapRoomManager Rooms => _mapRoomManager;
        public MapSerialization MapSerialization => _mapSerialization;
        public AudioManager AudioManager => _audioManager;
        
        /// <summary>
        /// Not serialized, so these flags start false on every load and only InitMapAsync changes
        /// them.
        /// </summary>
        [NonSerialized] private bool _initialized;
        [NonSerialized] private bool _initializing;
        /// <summary>
        /// Only ever set to true, inside the catch in InitMapAsync.
        /// </summary>
        [NonSerialized] private bool _errorLoading;
        /// <summary>
        /// Scratch sets reused by the GetAreasAt overloads so repeated lookups don't allocate new
        /// sets; both overloads share _areaFindBuffer.
        /// </summary>
        private HashSet<GridTerrainCoordinate> _areaFindTerrainCoordinateBuffer = new HashSet<GridTerrainCoordinate>();
        private HashSet<IAreaStatus> _areaFindBuffer = new HashSet<IAreaStatus>();
        public bool Initialized => _initialized;
        public bool Initializing => _initializing;
        public bool ErrorLoading => _errorLoading;

        private DataMap _dataMap;
        public MapVisibilityController Visibility => _visibilityController;

        /// <summary>
        /// Runs before SetDependencies or InitMapAsync can be called on this instance, so the map
        /// is flagged uninitialized from the start.
        /// </summary>
        private void Awake()
        {
            _initialized = false;
            LatestMapCreated = this;
        }

        /// <summary>
        /// Only a fully loaded map is cleaned up here; if InitMapAsync threw, _initialized stayed
        /// false and CleanUp is skipped.
        /// </summary>
        private void OnDestroy()
        {
            if (_initialized)
            {
                CleanUp();
            }
        }

        /// <summary>
        /// Must be called before InitMapAsync, which relies on the entity manager, terrain grid and
        /// managers this wires together. Managers are only constructed when still null, so calling
        /// it again keeps the existing instances and re-injects dependencies. MapSerialization,
        /// however, is rebuilt on every call.
        /// </summary>
        public void SetDependencies(IItemAccessorLoader<ClientItemAccessor> itemDataLoader,
            IInfoTileDataLoader tileDataLoader, IInfoTerrainDataLoader terrainDataLoader,
            WallSkinAccessor wallSkinAccessor, FloorSkinAccessor floorSkinAccessor)
        {
            _mapSerialization = new MapSerialization(this);

            // The audio service is only fetched in play mode; in the editor AudioManager stays
            // null.
            if (Application.isPlaying)
            {
                _audioManager = ServiceLocator.Active.Get<AudioManager>();
            }

            if (_mapEntityManager == null)
                _mapEntityManager = new MapEntityManager(this, itemDataLoader,
                    MapObjectHosts.Items);

            if (_visibilityController == null)
                _visibilityController = new MapVisibilityController(this);

            if (_gridTerrain == null)
                _gridTerrain = new GridTerrain();

            if (_mapRoomManager == null)
                _mapRoomManager = new Workers.MapRoomManager(this);

            // The building manager is built from the room manager, so the room manager must exist
            // first.
            if (_mapBuildingManager == null)
            {
                _mapBuildingManager = new Workers.MapBuildingManager(_mapRoomManager);
            }

            _tileDataLoader = tileDataLoader;
            _terrainDataLoader = terrainDataLoader;
            // Terrain receives both loaders before any InitGrid call uses them.
            _gridTerrain.SetupDependencies(this, _tileDataLoader, _terrainDataLoader);

            _mapWallManager.SetupDependencies(itemDataLoader, _mapEntityManager, _visibilityController,
                MapObjectHosts.Walls, wallSkinAccessor);

            _mapFloorManager.SetupDependencies(_mapEntityManager, MapObjectHosts.Floor, floorSkinAccessor);
            // Rooms are derived from terrain, walls and floor, so it is wired last, after those
            // three have their own dependencies.
            _mapRoomManager.SetDependencies(_gridTerrain, _mapWallManager, _mapFloorManager);
        }

        // CORE
        public async UniTask InitMapAsync(DataMap dataMap)
        {
            // _initializing covers the whole async load and is cleared in finally whether loading
            // succeeds or throws.
            _initializing = true;
            _dataMap = dataMap;

            try
            {
                //Convert terrain data size
                MapTransforms.ConvertTerrainToEntityGridSize(_dataMap.MinGrid, _dataMap.MaxGrid,
                    out var minGrid, out var maxGrid);
                // The entity grid is sized before the terrain loads. Its bounds come from the
                // terrain bounds via ConvertTerrainToEntityGridSize, which per the note in
                // SetGridSize is twice the terrain resolution.
                _mapEntityManager.InitGrid(this, minGrid, maxGrid);

                // The order matters: terrain, floor, walls and entities are loaded before rooms,
                // because InitRooms computes rooms and buildings from them. Doodads come after all
                // of these since they are placed against the terrain, entity grid and saved floor.
                await InitTerrain(dataMap.TerrainGrid, dataMap.MinGrid, dataMap.MaxGrid);
                await InitFloor(dataMap.FloorGrid);
                await InitWalls(dataMap.WallGrid);
                await InitEntities(dataMap.EntityGrid);
                InitRooms(dataMap.Rooms);


                _doodadManager.SetupDependencies(MapObjectHosts.Doodads);
                await _doodadManager.SpawnDoodads(_gridTerrain, _mapEntityManager.GridEntities,
                    _mapFloorManager.GridFloorSaved,
                    _infoMap, dataMap.Doodads);

                // Tags are applied after doodads spawn, from the same terrain data the grid was
                // built from.
                _gridTerrain.LoadTags(dataMap.TerrainGrid.TileTerrainData);

                await new RegrowablesImport().ReadObjectsFromCSVFile(this);

                // Validation runs on the fully assembled map; any exception here or earlier skips
                // _initialized = true.
                Workers.Validation.MapValidator.ValidateMap(this);

                _initialized = true;
            }
            catch (Exception e)
            {
                _errorLoading = true;
                Debug.LogError("Error while loading the map...");
                Debug.LogException(e);
            }
            finally
            {
                _initializing = false;
            }
        }

        /// <summary>
        /// Room data is loaded first; buildings are then calculated from those rooms.
        /// </summary>
        private void InitRooms(DataMapRooms dataMapRooms)
        {
            _mapRoomManager.RefreshData(dataMapRooms);
            _mapBuildingManager.CalculateBuildings();
        }

        private async UniTask InitWalls(DataGridWall gridWall)
        {
            await _mapWallManager.Init();
            await _mapWallManager.RefreshEntityWallData(gridWall);
        }

        private async UniTask InitFloor(DataGridFloor gridFloor)
        {
            await _mapFloorManager.Init();
            await _mapFloorManager.RefreshData(gridFloor);
        }

        private async UniTask InitTerrain(DataTerrainGrid terrainData, GridCoordinate minGrid, GridCoordinate maxGrid)
        {
            await _gridTerrain.InitGrid(terrainData, minGrid, maxGrid);
        }

        private async UniTask InitEntities(DataMapEntities dataMapEntities)
        {
            await _mapEntityManager.RefreshEntityData(dataMapEntities);
        }

        /// <summary>
        /// Clears _initialized first, then releases each manager. The null-conditional calls let
        /// this run even if SetDependencies never created some managers.
        /// </summary>
        public void CleanUp()
        {
            _initialized = false;

            _gridTerrain?.CleanUp();
            _mapWallManager?.CleanUp();
            _mapFloorManager?.CleanUp();
            _mapRoomManager?.CleanUp();
            _mapEntityManager?.CleanUp();
            _doodadManager?.CleanAllDoodads();
            _doodadManager?.ReleaseAssets();
        }

        /// <summary>
        /// Fire-and-forget reload that re-applies the current DataMap (for example after
        /// SetGridSize changed its bounds) to the existing managers. Both grids are resized first,
        /// terrain then entity grid, so the refreshes that follow write into grids of the new size.
        /// It skips the manager Init calls, room and building calculation, tags and validation that
        /// InitMapAsync performs.
        /// </summary>
        public async UniTaskVoid ReloadData()
        {
            _gridTerrain.SetGridSize(Data.MinGrid, Data.MaxGrid);
            _gridTerrain.RefreshData(Data.TerrainGrid);
            MapTransforms.ConvertTerrainToEntityGridSize(Data.MinGrid, Data.MaxGrid,
                out var minGrid, out var maxGrid);
            _mapEntityManager.SetGridSize(minGrid, maxGrid);

            await _mapFloorManager.RefreshData(Data.FloorGrid);
            await _mapWallManager.RefreshEntityWallData(Data.WallGrid);
            await _mapEntityManager.RefreshEntityData(Data.EntityGrid);

            await _doodadManager.RefreshBakedDoodads(Data.Doodads);
        }

        /// <summary>
        /// Lazily yields every terrain tile, or only those matching the predicate; a null predicate
        /// means no filtering.
        /// </summary>
        public IEnumerable<IAreaStatus> GetAreas(Predicate<IAreaStatus> predicate = null)
        {
            foreach (var tile in _gridTerrain)
            {
                if (predicate == null || predicate(tile))
                {
                    yield return tile;
                }
            }
        }

        /// <summary>
        /// Wraps each matching terrain tile as a Space anchored at the tile's origin in the entity
        /// grid and covering the entity cells that tile spans.
        /// </summary>
        public IEnumerable<Space> GetGround(Predicate<IAreaStatus> predicate = null)
        {
            foreach (var tile in _gridTerrain)
            {
                if (predicate == null || predicate(tile))
                {
                    var originCoordinate = MapTransforms.TerrainGridToEntitiesGrid(tile.GridPos);
                    var coverage = MapTransforms.TerrainTileEntitiesCoverage(tile.GridPos);
                    yield return new Space(this,
                        originCoordinate, tile.WorldPos, coverage);
                }
            }
        }

        /// <summary>
        /// Each entity coordinate is mapped to its terrain tile, and the set collapses duplicates.
        /// Several entity cells inside one terrain tile give a single area. The result is copied to
        /// an array because the shared buffer is cleared again by the next call.
        /// </summary>
        public IEnumerable<IAreaStatus> GetAreasAt(IEnumerable<GridEntitiesCoordinate> coordinates)
        {
            _areaFindTerrainCoordinateBuffer.Clear();

            foreach (var coordinatesEntitiesGrid in coordinates)
            {
                var terrainGridPos = MapTransforms.EntitiesGridToTerrainGrid(coordinatesEntitiesGrid);
                _areaFindTerrainCoordinateBuffer.Add(terrainGridPos);
            }

            _areaFindBuffer.Clear();

            foreach (var terrainGridPos in _areaFindTerrainCoordinateBuffer)
            {
                var area = AreaAtCoordinates(terrainGridPos);
                _areaFindBuffer.Add(area);
            }

            return _areaFindBuffer.ToArray();
        }

        /// <summary>
        /// Unlike the entity overload this is lazy: the shared buffer is cleared only when
        /// enumeration starts, and each area is yielded the first time it is seen. The result
        /// should be consumed before either GetAreasAt overload is called again.
        /// </summary>
        public IEnumerable<IAreaStatus> GetAreasAt(IEnumerable<GridTerrainCoordinate> coordinates)
        {
            _areaFindBuffer.Clear();

            foreach (var terrainGridPos in coordinates)
            {
                var area = AreaAtCoordinates(terrainGridPos);
                if (_areaFindBuffer.Add(area))
                {
                    yield return area;
                }
            }
        }

        public IAreaStatus FindAreaAt(Vector3 worldPosition)
        {
            var terrainGridPos = MapTransforms.WorldToTerrainGrid(worldPosition);
            return AreaAtCoordinates(terrainGridPos);
        }

        /// <summary>
        /// Explicit ISpaceOwner members, reachable only through that interface; both index the
        /// entity grid directly.
        /// </summary>
        IContainer ISpaceOwner.GetContainerAt(GridEntitiesCoordinate coordinate)
        {
            return _mapEntityManager.GridEntities[coordinate];
        }

        IEnumerable<IContainer> ISpaceOwner.GetContainersAt(IEnumerable<GridEntitiesCoordinate> coordinates)
        {
            foreach (var gridEntitiesCoordinate in coordinates)
            {
                yield return _mapEntityManager.GridEntities[gridEntitiesCoordinate];
            }
        }

        /// <summary>
        /// For each entity coordinate a floor tile takes priority over the terrain beneath it, and
        /// terrain is consulted only where no floor exists. Separate sets keep each floor tile and
        /// each terrain tile from being yielded twice when several entity cells fall inside it.
        /// </summary>
        public IEnumerable<ISurfaceEffectSpawner> GetSurfaces(IEnumerable<GridEntitiesCoordinate> coordinates)
        {
            HashSet<GridTerrainCoordinate> terrainCoordinateSet = new();
            HashSet<GridFloorCoordinate> floorCoordinateSet = new();

            foreach (var entityCoordinate in coordinates)
            {
                var terrainCoordinate = MapTransforms.EntitiesGridToTerrainGrid(entityCoordinate);
                var floorCoordinate = MapTransforms.EntitiesGridToFloorGrid(entityCoordinate);

                if (_mapFloorManager.TryGetFloorTile(floorCoordinate, out var floor))
                {
                    if (floorCoordinateSet.Add(floorCoordinate))
                    {
                        yield return floor;
                    }
                }
                else if (_gridTerrain.TryGetTileTerrain(terrainCoordinate, out var terrain))
                {
                    if (terrainCoordinateSet.Add(terrainCoordinate))
                    {
                        yield return terrain;
                    }
                }
            }
        }

        public IEnumerable<FloorTileComponent> GetFloorsAt(IEnumerable<GridEntitiesCoordinate> coordinates)
        {
            HashSet<GridFloorCoordinate> floorCoordinateSet = new();

            foreach (var entityCoordinate in coordinates)
            {
                var floorCoordinate = MapTransforms.EntitiesGridToFloorGrid(entityCoordinate);

                // The floor coordinate is added to the set before the lookup, so a coordinate with
                // no floor is also remembered and never looked up twice.
                if (floorCoordinateSet.Add(floorCoordinate) &&
                    _mapFloorManager.TryGetFloorTile(floorCoordinate, out var floor))
                {
                    yield return floor;
                }
            }
        }

        public FloorTileComponent GetFloorAt(GridEntitiesCoordinate coordinate)
        {
            var floorCoordinate = MapTransforms.EntitiesGridToFloorGrid(coordinate);

            if (_mapFloorManager.TryGetFloorTile(floorCoordinate, out var floor))
            {
                return floor;
            }

            return null;
        }

        /// <summary>
        /// Runs in two passes. Entity coordinates are first reduced to distinct wall-grid
        /// coordinates, and then each wall is yielded once even when it is returned for more than
        /// one wall coordinate.
        /// </summary>
        public IEnumerable<WallTile> GetWallsAt(IEnumerable<GridEntitiesCoordinate> coordinates)
        {
            HashSet<GridWallCoordinate> poseCoordinateSet = new();

            //Unique pose coordinate
            foreach (var entityCoordinates in coordinates)
            {
                var wallCoordinate = MapTransforms.EntitiesGridToWallGrid(entityCoordinates);
                poseCoordinateSet.Add(wallCoordinate);
            }

            HashSet<WallTile> wallsFound = new();

            foreach (var wallCoordinate in poseCoordinateSet)
            {
                if (_mapWallManager.TryGetWallTiles(wallCoordinate, out var walls))
                {
                    //Add unique walls
                    foreach (var wall in walls)
                    {
                        if (wallsFound.Add(wall))
                        {
                            yield return wall;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null only when the shape snaps to the terrain grid and no terrain tile is found
        /// near the position. Without snapping, the raw world position is kept as the Space's
        /// position.
        /// </summary>
        public Space FindSpaceAt(Vector3 worldPosition, AreaShape areaShape,
            EnumDirection direction = EnumDirection.Down)
        {
            
            // The origin cell is computed in the entity grid. For snapping shapes it is moved onto
            // the terrain grid so the shape lines up with terrain tiles.
            var gridCoordinates = MapTransforms.WorldToTileEntityGrid(worldPosition);

            if (areaShape.ShouldSnapToTerrainGrid)
            {
                gridCoordinates = MapTransforms.SnapToTerrainGrid(gridCoordinates);
            }

            var terrainCoordinates = MapTransforms.WorldToTerrainGrid(worldPosition);

            var worldPos = worldPosition;

            if (areaShape.ShouldSnapToTerrainGrid)
            {
                // The second argument is passed as true to FindTileTerrainAt; the tile that comes
                // back supplies the snapped world position.
                var closestTile = _gridTerrain?.FindTileTerrainAt(terrainCoordinates, true);
                if (closestTile != null)
                {
                    worldPos = closestTile.WorldPos;
                }
                else
                {
                    return null;
                }
            }

            var coordinatesInRange = areaShape.ResolveAt(gridCoordinates, direction);
            return new Space(this, gridCoordinates, worldPos, coordinatesInRange);
        }


        /// <summary>
        /// Returns a Space for the first tile, in the order FindTileTerrainAroundByRadius yields
        /// them, that carries any one of the tags. It returns null when no tile in the radius
        /// matches or no tags are given.
        /// </summary>
        public Space GetClosestWithTag(IWorldObject origin, int radius, params Tag[] tags)
        {
            GridTerrainCoordinate posCenter = MapTransforms.WorldToTerrainGrid(origin.Position);

            foreach (var tile in _gridTerrain.FindTileTerrainAroundByRadius(posCenter, radius))
            {
                foreach (var tag in tags)
                {
                    if (tile.HasTag(tag))
                    {
                        return new Space(this, tile);
                    }
                }
            }

            return null;
        }

        public Space FindUnoccupiedGroundNearby(Vector3 worldPos, int radius, int nbTries = 20, params Tag[] excludedTags)
        {
            var gridCoordinates = MapTransforms.WorldToTerrainGrid(worldPos);
            return _gridTerrain.FindTileTerrainGroundUnoccupiedNearby(gridCoordinates, radius, nbTries, excludedTags);
        }

        /// <summary>
        /// Indexes the terrain grid with a terrain coordinate; the entity-coordinate variant below
        /// converts first.
        /// </summary>
        public IAreaStatus AreaAtCoordinates(GridTerrainCoordinate coordinates)
        {
            return _gridTerrain[coordinates];
        }

        public IContainer FindContainerAt(Vector3 worldPosition)
        {
            var gridCoordinates = MapTransforms.WorldToTileEntityGrid(worldPosition);

            return _mapEntityManager.GridEntities[gridCoordinates];
        }

        public IAreaStatus GetAreaAt(GridEntitiesCoordinate coordinates)
        {
            return _gridTerrain[MapTransforms.EntitiesGridToTerrainGrid(coordinates)];
        }

        /// <summary>
        /// If a container already exists at the origin cell it is returned untouched. Otherwise a
        /// new TileEntities is assigned to every cell the shape resolves to, using the default
        /// direction, and the one at the origin cell is returned.
        /// </summary>
        public IContainer FindOrCreateContainerAtWorldPos(Vector3 worldPosition, AreaShape areaShape)
        {
            var gridCoordinates = MapTransforms.WorldToTileEntityGrid(worldPosition);

            if (areaShape.ShouldSnapToTerrainGrid)
            {
                gridCoordinates = MapTransforms.SnapToTerrainGrid(gridCoordinates);
            }

            if (_mapEntityManager.GridEntities[gridCoordinates] != null)
            {
                return _mapEntityManager.GridEntities[gridCoordinates];
            }

            var coordinatesInRange = areaShape.ResolveAt(gridCoordinates);
            foreach (var gridEntitiesCoordinate in coordinatesInRange)
            {
                _mapEntityManager.GridEntities[gridEntitiesCoordinate] =
                    new TileEntities(this, _mapEntityManager.GridEntities, gridEntitiesCoordinate);
            }

            return _mapEntityManager.GridEntities[gridCoordinates];
        }

        public IContainer ContainerAtCoordinates(GridEntitiesCoordinate coordinates)
        {
            return _mapEntityManager.GridEntities[coordinates];
        }

        private IEnumerable<ITagContainer> GetTaggedAround(GridTerrainCoordinate posCenter, int radius)
        {
            foreach (var tile in _gridTerrain.FindTileTerrainAroundByRadius(posCenter, radius))
            {
                yield return tile;
            }
        }

        /// <summary>
        /// Yields count tiles chosen at random, where zero or a negative count yields nothing. Each
        /// pick draws x, y and z with Unity's integer Random.Range, whose upper bound is exclusive,
        /// so MaxGrid on each axis is never drawn. It then takes the tile GetClosestOnY gives for
        /// that point, retrying until a non-null tile is found.
        /// </summary>
        public IEnumerable<ITagContainer> GetTaggedRandom(int count)
        {
            while (count-- > 0)
            {
                TileTerrain tile;
                do
                {
                    var randX = Random.Range(_gridTerrain.MinGrid.x, _gridTerrain.MaxGrid.x);
                    var randY = Random.Range(_gridTerrain.MinGrid.y, _gridTerrain.MaxGrid.y);
                    var randZ = Random.Range(_gridTerrain.MinGrid.z, _gridTerrain.MaxGrid.z);

                    tile = _gridTerrain.GetClosestOnY(randX, randY, randZ);
                } while (tile == null);

                yield return tile;
            }
        }

        /// <summary>
        /// Converts the entity coordinate to its terrain tile and delegates to the private
        /// terrain-grid search.
        /// </summary>
        public IEnumerable<ITagContainer> GetTaggedAround(GridEntitiesCoordinate posCenter, int radius)
        {
            GridTerrainCoordinate terrainCoordinate =
                MapTransforms.EntitiesGridToTerrainGrid(posCenter);

            return GetTaggedAround(terrainCoordinate, radius);
        }


        /// <summary>
        /// Placement, removal and occupancy checks are handled entirely by the entity manager.
        /// </summary>
        public IContainer PlaceObject(IWorldObject worldObject, Vector3 worldPosition)
        {
            return _mapEntityManager.PlaceObject(worldObject, worldPosition);
        }

        public void RemoveObject(IWorldObject worldObject)
        {
            _mapEntityManager.RemoveObject(worldObject);
        }

        public bool ShapeIsUnoccupiedAt(AreaShape areaShape, Vector3 worldPosition)
        {
            return _mapEntityManager.ShapeIsUnoccupiedAt(areaShape, worldPosition);
        }

        /// <summary>
        /// Writes the new bounds into the stored DataMap first, so a later ReloadData resizes the
        /// grids from them.
        /// </summary>
        public void SetGridSize(GridCoordinate newMinGridSize, GridCoordinate newMaxGridSize)
        {
            _dataMap.MinGrid = newMinGridSize;
            _dataMap.MaxGrid = newMaxGridSize;

            // Note: There are 2 different grids, a terrain grid and entities grid.
            // The data in the terrain has a size of n and the data in the entities has a size of n * 2

            _gridTerrain.SetGridSize(newMinGridSize, newMaxGridSize);
            // The entity grid bounds are derived from the new terrain bounds, keeping both grids
            // covering the same area.
            MapTransforms.ConvertTerrainToEntityGridSize(newMinGridSize, newMaxGridSize,
                out var minGridEntity, out var maxGridEntity);
            _mapEntityManager.SetGridSize(minGridEntity, maxGridEntity);
        }
    }
}
