/*
 * Keeps the map's terrain tiles in a 3D grid, mirrors them in a list of tile data, and drives a
 * second grid of visual tiles built from the terrain around each visual coordinate. InitGrid loads
 * the config, sizes both grids and builds tiles from the data with incremental work switched off.
 * It then links every tile to its neighbours and builds the visuals in one synchronous pass. After
 * that, AddTerrainTile, RemoveTerrainTile and change events relink neighbours at once but only
 * queue visual changes, which are merged by coordinate and direction and flushed once at the end
 * of the frame.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Tags;
using Moonfrost.Data.DataLoading;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Tiling;
using UnityEngine;
using Cysharp.Threading.Tasks;
using System;

namespace Moonfrost.WorldMap.Grid
{
    public class GridTerrain : BaseGrid<TileTerrain>
    {
        /// <summary>
        /// Resource path handed to the config loader in InitGrid; the loaded config is passed to
        /// every tile created by AddTerrainTile.
        /// </summary>
        public const string kTileTerrainStatusConfigPath = "Moonfrost/Config/TileTerrainConfig";
        
        public GridTerrainVisual GridTerrainVisual => _gridTerrainVisual;
        private GridTerrainVisual _gridTerrainVisual = new GridTerrainVisual();
        
        private Map _owner;
        private IInfoTerrainDataLoader _terrainDataLoader;
        private SimpleConfigSODataLoader<TileTerrainConfig> _tileTerrainConfigLoader;
        /// <summary>
        /// Loaded in InitGrid before any tile is built, and released in CleanUp through the loader
        /// that produced it.
        /// </summary>
        private TileTerrainConfig _tileTerrainConfig;
        /// <summary>
        /// The list from the last RefreshData, held by reference rather than copied; adding,
        /// removing and resizing edit it in place so it stays in step with the tiles.
        /// </summary>
        private List<DataTerrainTile> _dataTerrainList;
        
        /// <summary>
        /// Pending visual changes keyed by visual coordinate plus corner direction, so a later
        /// change to the same corner within a frame replaces the earlier one.
        /// </summary>
        private Dictionary<VisualUpdateCoordinate, VisualUpdateOperation> _visualUpdateQueue = new Dictionary<VisualUpdateCoordinate, VisualUpdateOperation>();
        
        /// <summary>
        /// Set while a flush is waiting for the end of the frame, so repeated requests start only
        /// one wait.
        /// </summary>
        private bool _visualUpdateScheduled;
        /// <summary>
        /// False during InitGrid: tiles are then built without per-tile neighbour and visual work,
        /// duplicate data is pruned in RefreshData, and SetGridSize always resizes.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Can run before or after tiles exist; tiles already in the grid also receive the new
        /// owner and loader, and the visual grid gets the owner's tile host transform and
        /// bad-terrain prefab.
        /// </summary>
        public void SetupDependencies(Map owner, IInfoTileDataLoader tileDataLoader, IInfoTerrainDataLoader terrainDataLoader)
        {
            _owner = owner;
            _terrainDataLoader = terrainDataLoader;
            
            _gridTerrainVisual.SetupDependencies(owner.MapObjectHosts.Tiles,
                owner.badTerrainPrefab, tileDataLoader);
            
            if (_tileCollection != null)
            {
                foreach (TileTerrain tileTerrain in _tileCollection)
                {
                    tileTerrain.SetupDependencies(owner, terrainDataLoader);    
                }
            }
        }

        public async UniTask InitGrid(DataTerrainGrid terrainData, GridCoordinate minGrid, GridCoordinate maxGrid)
        {
            // Cleared first so AddTerrainTile, reached through RefreshData, skips incremental
            // updates and does not append to the data list RefreshData is iterating over.
            _initialized = false;
            
            _tileTerrainConfigLoader = new SimpleConfigSODataLoader<TileTerrainConfig>();
            // Must load before RefreshData, because every new tile receives this config.
            _tileTerrainConfig = _tileTerrainConfigLoader.Get(kTileTerrainStatusConfigPath);
            
            // With _initialized false this always resizes, even if the bounds match the previous
            // ones.
            SetGridSize(minGrid, maxGrid);
            RefreshData(terrainData);
            
            // Initializes neighbours and visual tiles
            UpdateAllTerrainNeighbours();
            // Builds visuals synchronously rather than at the end of the frame, so the visual grid
            // is populated when InitGrid finishes.
            UpdateAllTerrainVisualNeighbours();
            _initialized = true;
        }

        /// <summary>
        /// Hands each entry's tags to the tile at its position; entries with no tile there are
        /// skipped.
        /// </summary>
        public void LoadTags(IList<DataTerrainTile> dataTiles)
        {
            for (int i = 0; i < dataTiles.Count; i++)
            {
                var tile = dataTiles[i];
                var tilePosOnGrid = tile.posOnGrid;
                if (_tileCollection[tilePosOnGrid] != null)
                    _tileCollection[tilePosOnGrid].LoadTags(tile.Tags);
            }
        }

        /// <summary>
        /// Unhooks the change handler before each tile's own CleanUp so no later event reaches this
        /// grid; the config is released only if InitGrid created a loader.
        /// </summary>
        public void CleanUp()
        {
            if (_tileCollection != null)
            {
                foreach (TileTerrain tileTerrain in _tileCollection)
                {
                    tileTerrain.OnTerrainTypeElevationChanged -= OnTerrainTypeElevationChanged;
                    tileTerrain.CleanUp();
                }
                _tileCollection.Clear();
            }
            _dataTerrainList = null;
            _gridTerrainVisual.CleanUp();
            _tileTerrainConfigLoader?.Release(_tileTerrainConfig);
        }

        /// <summary>
        /// Reconciles the grid with the new data: positions already holding a tile are refreshed,
        /// empty positions get a new tile, and any tile whose position no longer appears in the
        /// data is removed at the end.
        /// </summary>
        public void RefreshData(DataTerrainGrid terrainData)
        {
            _dataTerrainList = terrainData.TileTerrainData;
            
            // Clean up
            List<GridTerrainCoordinate> removeList = new List<GridTerrainCoordinate>(_tileCollection.Count);
            // Every occupied position starts as a removal candidate; each position found in the
            // data is struck off below.
            foreach (TileTerrain terrainTile in _tileCollection)
            {
                removeList.Add(terrainTile.GridPos);
            }
            
            for (int i = 0; i < _dataTerrainList.Count; i++)
            {
                DataTerrainTile dataTerrainTile = _dataTerrainList[i];
                GridTerrainCoordinate pos = dataTerrainTile.posOnGrid;
                
                if (_tileCollection[pos] == null)
                {
                    AddTerrainTile(dataTerrainTile);
                }
                else
                {
                    // A second entry for an already filled position during the initial load: the
                    // entry the tile holds is dropped from the list and the index steps back
                    // because the list shifted. Example: [A at p, B at p]; at i = 1, A is removed
                    // leaving [B], i becomes 0, the tile is refreshed with B and the loop ends.
                    // After initialization a duplicate only refreshes the tile.
                    if (!_initialized)
                    {   
                        Debug.LogWarning("Duplicate terrain data found. Cleaning up.");
                        _dataTerrainList.Remove(_tileCollection[pos].Data);
                        i--;
                    }
                    _tileCollection[pos].RefreshData(dataTerrainTile);
                }
                
                removeList.Remove(pos);
            }

            // Leftover positions had no data entry; removing them while initialized also relinks
            // neighbours and queues visual updates.
            for (int i = 0; i < removeList.Count; i++)
            {
                GridTerrainCoordinate terrainPosition = removeList[i];
                RemoveTerrainTile(terrainPosition);
            }
        }
        
        /// <summary>
        /// minGrid is the min x,y,z and maxGrid is the max x,y,z but it's wrong, as it's also
        /// included in the max range making the collection 1 tile too big on every axis.
        /// We could fix it here, however, other stuff may depend on the other incorrect size.
        /// </summary>
        public override void SetGridSize(GridCoordinate minGrid, GridCoordinate maxGrid)
        {
            // Skips all work when already initialized and the bounds are unchanged.
            if (!_initialized || minGrid != _minGrid || maxGrid != _maxGrid)
            {
                base.SetGridSize(minGrid, maxGrid);

                // The visual grid keeps the same minimum and a maximum one lower on every axis,
                // e.g. terrain max (10,4,10) gives visual max (9,3,9).
                GridCoordinate visualMaxGrid = maxGrid - GridCoordinate.one;
                _gridTerrainVisual.SetGridSize(minGrid, visualMaxGrid);
            
                // Remove terrain outside grid
                if (_initialized && _dataTerrainList != null)
                {
                    // Only after initialization: drops data entries outside the inclusive new
                    // bounds, and RemoveAt(i--) keeps the index on the element that slid into the
                    // freed slot. Example: with x bounds 0..10, an entry at x = 11 is removed.
                    for (int i = 0; i < _dataTerrainList.Count; i++)
                    {
                        GridTerrainCoordinate pos = _dataTerrainList[i].posOnGrid;
                        if (pos.x > maxGrid.x || pos.y > maxGrid.y || pos.z > maxGrid.z ||
                            pos.x < minGrid.x || pos.y < minGrid.y || pos.z < minGrid.z)
                        {
                             _dataTerrainList.RemoveAt(i--);   
                        }
                    }
                }
                                
                // Relinks all tiles so neighbour references match the resized grid.
                UpdateAllTerrainNeighbours();
            }
        }
        
        /// <summary>
        /// Creates the tile, stores it at its data position and subscribes to its change event.
        /// Once initialized, it also queues the visual coordinates around it, links it and its
        /// neighbours both ways, and appends its data to the list. During initialization the list
        /// already holds the data, and a bulk pass links everything later.
        /// </summary>
        public TileTerrain AddTerrainTile(DataTerrainTile dataTerrainTile)
        {
            TileTerrain terrainTile = new TileTerrain(_owner, _terrainDataLoader, dataTerrainTile, _tileTerrainConfig);
            Add(terrainTile, dataTerrainTile.posOnGrid);   
            terrainTile.OnTerrainTypeElevationChanged += OnTerrainTypeElevationChanged;
            
            if (_initialized)
            {
                QueueTerrainVisualNeighboursUpdate(terrainTile);
                ScheduleFlushTerrainVisualUpdateDelayed();

                UpdateTerrainTileNeighbours(terrainTile);
            
                UpdateSurroundingTerrainNeighbours(terrainTile);
                _dataTerrainList.Add(dataTerrainTile);
            }
            
            return terrainTile;
        }

        /// <summary>
        /// Does nothing for an empty position.
        /// </summary>
        public void RemoveTerrainTile(GridTerrainCoordinate position)
        {
            TileTerrain terrainTile = _tileCollection[position];

            if (terrainTile != null)
            {
                terrainTile.OnTerrainTypeElevationChanged -= OnTerrainTypeElevationChanged;
                terrainTile.CleanUp();
                // Cleared before the neighbour refresh below, so the surrounding tiles pick up
                // null in this slot.
                _tileCollection[position] = null;

                if (_initialized)
                {
                    UpdateSurroundingTerrainNeighbours(terrainTile);
                    QueueTerrainVisualNeighboursUpdate(terrainTile);
                    ScheduleFlushTerrainVisualUpdateDelayed();
                
                    UpdateTerrainTileNeighbours(terrainTile);
                
                    // Keeps the data list in step with the grid; during initialization RefreshData
                    // manages the list instead.
                    _dataTerrainList.Remove(terrainTile.Data);   
                }
            }
        }
        
        /// <summary>
        /// Lazy sequence: the center's tile comes first and is yielded even when null. Rings follow
        /// at distances 1 up to radius − 1, each built from the point along every direction from
        /// GetDiagDirections plus sideways steps of up to dist. Example: radius 1 yields only the
        /// center, and radius 3 adds rings at distances 1 and 2. Results reflect the grid as it is
        /// while the caller enumerates.
        /// </summary>
        public IEnumerable<TileTerrain> FindTileTerrainAroundByRadius(GridTerrainCoordinate posCenter, int radius, bool isTryFindGround = true)
        {
            yield return FindTileTerrainAt(posCenter, isTryFindGround);
            
            // diamond distance, like cardinals with radius
            for (int dist = 1; dist < radius; dist++)
            {
                for (int rDist = 0; rDist <= dist; rDist++)
                {
                    foreach (EnumDirection dir in InfoDirection.GetDiagDirections())
                    {
                        GridTerrainCoordinate posCenterSide = new GridTerrainCoordinate(posCenter + dist * InfoDirection.GetGridOffset(dir));

                        // rDist 0 is the point straight out along dir at distance dist.
                        if (rDist == 0)
                        {
                            var terrain = FindTileTerrainAt(posCenterSide, isTryFindGround);
                            if (terrain != null)
                                yield return terrain;
                        }
                        else if (rDist != dist || dir != EnumDirection.NE && dir != EnumDirection.SW)
                        {
                            // Otherwise step rDist to each side, rotating dir by 90 and 270
                            // degrees; at rDist == dist this side step runs for every direction
                            // except NE and SW.
                            EnumDirection dir1 = InfoDirection.GetDirCardinalAfterRot(dir, EnumRotation.R90);
                            GridTerrainCoordinate pos1 = posCenterSide + rDist * InfoDirection.GetGridOffset(dir1);
                                
                            var terrain = FindTileTerrainAt(pos1, isTryFindGround);
                            if (terrain != null)
                                yield return terrain;
                                
                            EnumDirection dir2 = InfoDirection.GetDirCardinalAfterRot(dir, EnumRotation.R270);
                            GridTerrainCoordinate pos2 = posCenterSide + rDist * InfoDirection.GetGridOffset(dir2);
                                
                            terrain = FindTileTerrainAt(pos2, isTryFindGround);
                            if (terrain != null)
                                yield return terrain;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Tries random spots in a disc of the given radius around posFrom with y offset 0, drops
        /// each to ground via FindTileTerrainAt, and returns the first empty Space carrying none of
        /// excludedTags. The loop runs nbTries + 1 times (21 by default), or not at all if nbTries
        /// is negative, and then returns null.
        /// </summary>
        public Space FindTileTerrainGroundUnoccupiedNearby(GridTerrainCoordinate posFrom, int radius, int nbTries = 20, params Tag[] excludedTags)
        {
            // Cannot have infinite loop here
            while (nbTries >= 0)
            {
                Vector2 offsetRandomUnit = UnityEngine.Random.insideUnitCircle;
                // Each axis offset is floored, so with radius 3 and unit (0.5, −0.2) the offset is
                // (1, 0, −1); offsets range from −radius to radius − 1.
                GridTerrainCoordinate position = posFrom + new GridTerrainCoordinate(Mathf.FloorToInt(radius * offsetRandomUnit.x), 0, Mathf.FloorToInt(radius * offsetRandomUnit.y));
                TileTerrain terrainTile = FindTileTerrainAt(position, true);
                
                if (terrainTile != null)
                {
                    Space space = new Space(_owner, terrainTile);
                    if (TileHasValidTags(space, excludedTags))
                    {
                        return space;
                    }
                }

                nbTries--;
            }

            return null;
        }

        /// <summary>
        /// Rejects an occupied space first, then any space whose terrain tags include one of
        /// excludedTags; with no excluded tags, any empty space passes.
        /// </summary>
        private bool TileHasValidTags(Space space, params Tag[] excludedTags)
        {
            if (!space.IsEmpty)
            {
                return false;
            }

            ITerrainTagContainer terrainTags = space;
            if (excludedTags.Length > 0)
            {
                foreach (var tag in excludedTags)
                {
                    if (terrainTags.HasTag(tag))
                    {
                        return false;
                    }
                }   
            }

            return true;
        }

        /// <summary>
        /// Without ground search, returns the exact cell. With it, scans the column down from pos.y
        /// to the grid minimum inclusive, then up from pos.y + 1 to just below the grid maximum, so
        /// ground below wins over ground above. Example: at pos.y 5 with ground at y 2 and y 6, the
        /// tile at y 2 is returned. An error is logged on failure only when isMustHaveResult_ is
        /// set.
        /// </summary>
        public TileTerrain FindTileTerrainAt(GridTerrainCoordinate posOnGridToFind_, bool isTryFindGround_, bool isMustHaveResult_ = false)
        {
            GridTerrainCoordinate pos = posOnGridToFind_;
            
            if (_tileCollection == null)
            {
                return null;
            }
            
            // If we are not looking for ground, just return exact position
            if (isTryFindGround_ == false)
            {
                return _tileCollection[pos.x, pos.y, pos.z];
            }

            for (int yPos = pos.y; yPos >= _minGrid.y; yPos--)
            {
                TileTerrain terrainTileInCheckedCoordinate = _tileCollection[pos.x, yPos, pos.z];
                if (terrainTileInCheckedCoordinate != null && terrainTileInCheckedCoordinate.IsGround)
                {
                    return terrainTileInCheckedCoordinate;
                }
            }

            // Ground not found below trying to find ground above.
            for (int yPos = pos.y + 1; yPos < _maxGrid.y; yPos++)
            {
                TileTerrain terrainTileInCheckedCoordinate = _tileCollection[pos.x, yPos, pos.z];
                if (terrainTileInCheckedCoordinate != null && terrainTileInCheckedCoordinate.IsGround)
                {
                    return terrainTileInCheckedCoordinate;
                }
            }
            
            // Oh oh, ground does not exist in this column Of terrain.
            if (isMustHaveResult_)
            {
                Debug.LogError("[Map] FindTileTerrainAt Failed trying to find ground terrain tile from posOnGridToFind_: " + posOnGridToFind_.ToString());
            }

            return null;
        }
        
        /// <summary>
        /// Lazy: produces one string per entry in the tile collection's enumeration order as the
        /// caller iterates.
        /// </summary>
        public IEnumerable<string> GetSerialised()
        {
            foreach (TileTerrain terrain in _tileCollection)
            {
                yield return terrain.SerializeCustom();
            }
        }

        #region Terrain

        /// <summary>
        /// Subscribed for each tile in AddTerrainTile; a type or elevation change only queues the
        /// affected visual corners and defers the rebuild to the end of the frame.
        /// </summary>
        private void OnTerrainTypeElevationChanged(TileTerrain tileTerrain)
        {
            QueueTerrainVisualNeighboursUpdate(tileTerrain);
            ScheduleFlushTerrainVisualUpdateDelayed();
        }

        /// <summary>
        /// Collects the type and elevation of the terrain tiles around a visual coordinate into
        /// four corner slots, indexed by IndexFromDir of the cardinal directions. Returns false as
        /// soon as one tile is missing, and also when none has a terrain other than empty or None,
        /// so no visual tile is created there.
        /// </summary>
        private bool TryGetTerrainTileTerrainInfo(GridTerrainVisualCoordinate position, out string[] allTerrainCorners, out EnumTileElevationType[] allElevationsCorners)
        {
            bool atLeastOneTilesTerrain = false;
            allTerrainCorners = new string[4];
            allElevationsCorners = new EnumTileElevationType[4];

            GridTerrainCoordinate[] allNeighbours = MapTransforms.VisualGridTerrainNeighbours(position);
            foreach (EnumDirection dir in InfoDirection.GetCardDirections())
            {
                int i = InfoDirection.IndexFromDir(dir);
                GridTerrainCoordinate terrainNeighbour = allNeighbours[i];
                TileTerrain tileTerrain = this[terrainNeighbour];

                if (tileTerrain == null)
                {
                    return false;
                }
                
                string terrain = tileTerrain.TerrainVisualType;
                EnumTileElevationType elevation = tileTerrain.ElevationType;

                if (!string.IsNullOrEmpty(terrain) && terrain != "None")
                {
                    atLeastOneTilesTerrain = true;
                }

                allTerrainCorners[i] = terrain;
                allElevationsCorners[i] = elevation;
            }
            
            return atLeastOneTilesTerrain;
        }
        
        #endregion
        
        #region Visual

        /// <summary>
        /// Merges any number of requests in a frame into a single pending flush.
        /// </summary>
        private void ScheduleFlushTerrainVisualUpdateDelayed()
        {
            if (!_visualUpdateScheduled)
            {
                _visualUpdateScheduled = true;
                FlushTerrainVisualUpdateDelayed().Forget();
            }
        }
        
        private async UniTaskVoid FlushTerrainVisualUpdateDelayed()
        {
            // Waits until the last post-late-update stage of the player loop, so changes made
            // earlier in the frame are already queued.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            FlushTerrainVisualNeighboursUpdate();
            // Reset only after the flush, so requests made before then join the pending one.
            _visualUpdateScheduled = false;
        }

        /// <summary>
        /// For each cardinal direction, records this tile's type and elevation for the visual
        /// coordinate on that side, filed under the opposite direction: the corner of that visual
        /// tile facing back toward this tile.
        /// </summary>
        private void QueueTerrainVisualNeighboursUpdate(TileTerrain terrainTile)
        {
            GridTerrainVisualCoordinate[] terrainVisualNeighbours = MapTransforms.TerrainGridVisualNeighbours(terrainTile.GridPos);
            foreach (EnumDirection dir in InfoDirection.GetCardDirections())
            {
                int i = InfoDirection.IndexFromDir(dir);
                GridTerrainVisualCoordinate visualCoordinate = terrainVisualNeighbours[i];
                VisualUpdateOperation op = new VisualUpdateOperation(visualCoordinate, InfoDirection.GetOppositeFrom(dir), terrainTile.TerrainVisualType, terrainTile.ElevationType);
                _visualUpdateQueue[op.Coordinate] = op;
            }
        }

        /// <summary>
        /// A missing visual tile is created, if it lies inside the visual grid, from the current
        /// surrounding terrain rather than the queued values. An existing one has its queued corner
        /// changed, but only once the grid is initialized. Changed tiles are gathered in a set so
        /// each applies its data once even when several corners changed, and a tile is removed if
        /// it reports it should be deleted.
        /// </summary>
        private void FlushTerrainVisualNeighboursUpdate()
        {
            HashSet<TileTerrainVisual> updatedTiles = new();
            foreach (VisualUpdateOperation op in _visualUpdateQueue.Values)
            {
                VisualUpdateCoordinate c = op.Coordinate;
                GridTerrainVisualCoordinate visualPos = c.Coordinate;
                TileTerrainVisual t = _gridTerrainVisual[visualPos];
                if (t == null)
                {
                    if (_gridTerrainVisual.InsideGrid(visualPos) && TryGetTerrainTileTerrainInfo(visualPos, out var allTerrainCorners, out var allElevationsCorners))
                    {
                        _gridTerrainVisual.AddTerrainVisualTile(visualPos, allTerrainCorners, allElevationsCorners);
                    }
                }
                else if (_initialized)
                {
                    t.ChangeTerrainData(c.Direction, op.Terrain, op.Elevation);
                    updatedTiles.Add(t);
                }
            }
            
            foreach (var updatedTile in updatedTiles)
            {
                updatedTile.ApplyTerrainData();
                if (updatedTile.ShouldDelete())
                {
                    _gridTerrainVisual.RemoveTerrainVisualTile(updatedTile);
                }
            }

            // Cleared at the end so the same operations are not replayed by the next flush.
            _visualUpdateQueue.Clear();
        }

        /// <summary>
        /// Flushes at once instead of scheduling; with _initialized still false, only missing
        /// visual tiles are created.
        /// </summary>
        private void UpdateAllTerrainVisualNeighbours()
        {
            foreach (TileTerrain terrainTile in _tileCollection)
            {
                QueueTerrainVisualNeighboursUpdate(terrainTile);
            }
            FlushTerrainVisualNeighboursUpdate();
        }
        
        #endregion
        
        #region Terrain Neighbours

        private void UpdateAllTerrainNeighbours()
        {
            foreach (var terrainTile in _tileCollection)
            {
                UpdateTerrainTileNeighbours(terrainTile);
            }
        }

        /// <summary>
        /// Fills the tile's neighbour array for cardinal and diagonal directions, one slot per
        /// IndexFromDir; an empty cell stores null, which also clears stale links.
        /// </summary>
        private void UpdateTerrainTileNeighbours(TileTerrain tileTerrain)
        {
            foreach (EnumDirection dir in InfoDirection.GetCardDiagDirections())
            {
                int i = InfoDirection.IndexFromDir(dir);
                GridTerrainCoordinate terrainPos = new GridTerrainCoordinate(tileTerrain.GridPos + InfoDirection.GetGridOffset(dir));
                tileTerrain.AllNeighboursPerDir[i] = _tileCollection[terrainPos];
            }
        }

        /// <summary>
        /// Refreshes the arrays of the tiles around tileTerrain, so they point at it after an add
        /// or at null after a remove.
        /// </summary>
        private void UpdateSurroundingTerrainNeighbours(TileTerrain tileTerrain)
        {
            foreach (EnumDirection dir in InfoDirection.GetCardDiagDirections())
            {
                GridTerrainCoordinate terrainPos = new GridTerrainCoordinate(tileTerrain.GridPos + InfoDirection.GetGridOffset(dir));
                TileTerrain neighbour = _tileCollection[terrainPos];
                if (neighbour != null)
                {
                    UpdateTerrainTileNeighbours(neighbour);
                }
            }
        }
        
        /// <summary>
        /// Steps dist times along dir's offset; e.g. dist 3 looks at gridPos + 3 × offset. A dist
        /// of zero or less returns null rather than the start cell.
        /// </summary>
        public TileTerrain GetNeighbourAtDirAndDist(GridTerrainCoordinate gridPos, EnumDirection dir, int dist)
        {
            if (dist <= 0)
            {
                return null;
            }
            
            GridTerrainCoordinate pos = gridPos + InfoDirection.GetGridOffset(dir) * dist;
            return this[pos];
        }

        public bool TryGetTileTerrain(GridTerrainCoordinate terrainCoordinate, out TileTerrain tileTerrain)
        {
            tileTerrain = this[terrainCoordinate];
            return tileTerrain != null;
        }

        #endregion

        /// <summary>
        /// Queue key: equality and hash use both the coordinate and the direction, so one visual
        /// tile can hold one pending change per corner.
        /// </summary>
        private readonly struct VisualUpdateCoordinate
        {
            public GridTerrainVisualCoordinate Coordinate { get; }
            public EnumDirection Direction { get; }
            
            public VisualUpdateCoordinate(GridTerrainVisualCoordinate coordinate, EnumDirection direction)
            {
                Coordinate = coordinate;
                Direction = direction;
            }

            public override int GetHashCode()
            {
                return HashCode.Combine(Coordinate, Direction);
            }

            public override bool Equals(object obj)
            {
                if (obj is VisualUpdateCoordinate o)
                {
                    return Coordinate.Equals(o.Coordinate) && Direction == o.Direction;
                }

                return false;
            }
        }
        
        /// <summary>
        /// A queued corner change: its key plus the terrain type and elevation to write there.
        /// </summary>
        private readonly struct VisualUpdateOperation
        {
            public VisualUpdateCoordinate Coordinate { get; }
            public string Terrain { get; }

            public EnumTileElevationType Elevation { get; }
            
            public VisualUpdateOperation(GridTerrainVisualCoordinate coordinate, EnumDirection direction, string terrain, EnumTileElevationType elevation)
            {
                Coordinate = new VisualUpdateCoordinate(coordinate, direction);
                Terrain = terrain;
                Elevation = elevation;
            }
        }
    }
}
