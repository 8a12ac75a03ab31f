/*
 * Owns three wall layers (placed entity walls, preview walls and placeholder walls) and keeps
 * their tile visuals in step with them. SetupDependencies must run first: it creates the grids and
 * one visual handler per layer, and all handlers share a combined view of the three grids. Init
 * then loads the wall configs asynchronously and hands them to every handler. Each edit marks the
 * touched positions dirty on all handlers and, unless auto-refresh is off, redraws them before the
 * matching event fires. Only the entity layer is serialised.
 */
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Data.DataLoading;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Visibility;
using Moonfrost.WorldMap.Workers.Walls;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers
{
    public class MapWallManager
    {
        private const string kWallPatternConfigPath = "Moonfrost/WallPatternConfig";
        private const string kWallSkinConfigPath = "Moonfrost/WallSkinConfig";
        private const string kWallConfigPath = "Moonfrost/WallConfig";
        private Grid.GridWall _gridEntityWall;
        private Grid.GridWall _gridPreviewWall;
        private Grid.GridWall _gridPlaceholderWall;
        private GridWallCombined _gridWallCombined;
        private MapWallItemLoader _mapWallItemLoader;
        private MapWallEntityVisualHandler _mapWallEntityVisualHandler;
        private MapWallPreviewVisualHandler _mapWallPreviewVisualHandler;
        private MapWallPlaceholderVisualHandler _mapWallPlaceholderVisualHandler;
        /// <summary>
        /// The order is entity, placeholder, preview. The Try lookups return the first handler that
        /// answers, so an entity wall wins over a placeholder, and a placeholder over a preview, at
        /// the same position.
        /// </summary>
        private MapWallVisualHandler[] _allVisualHandlers;
        private WallSkinAccessor _wallSkinAccessor;
        private WallCutMaterialManager _wallCutMaterialManager;
        private SimpleConfigSODataLoader<WallConfig> _wallConfigDataLoader;
        private WallConfig _wallConfig;
        private SimpleConfigSODataLoader<WallSkinConfig> _wallSkinConfigDataLoader;
        private WallSkinConfig _wallSkinConfig;
        public WallSkinConfig WallSkinConfig => _wallSkinConfig;
        /// <summary>
        /// Each event fires after the grid change and any redraw have finished, and carries only
        /// the segments that actually changed. Clearing a layer and changing a skin raise none of
        /// these events.
        /// </summary>
        public event System.Action<DataWallSegment[]> OnWallSegmentsAdded;
        public event System.Action<DataWallSegment[]> OnPreviewWallSegmentsAdded;
        public event System.Action<DataWallSegment[]> OnPlaceholderWallSegmentsAdded;
        public event System.Action<DataWallSegment[]> OnWallSegmentsRemoved;
        public event System.Action<DataWallSegment[]> OnPreviewWallSegmentsRemoved;
        public event System.Action<DataWallSegment[]> OnPlaceholderWallSegmentsRemoved;
        public IGridWallRead GridEntityWall => _gridEntityWall;
        public IGridWallRead GridPlaceholderWall => _gridPlaceholderWall;
        public IGridWallRead GridPreviewWall => _gridPreviewWall;
        /// <summary>
        /// When false, edits still mark positions dirty, but nothing is redrawn until
        /// RefreshVisuals is called. This lets a batch of edits share one refresh.
        /// </summary>
        private bool _visualAutoRefreshEnabled = true;
        public void SetupDependencies(IItemAccessorLoader<Items.Data.ClientItemAccessor> itemDataLoader, MapEntityManager mapEntityManager, MapVisibilityController mapVisibilityController, Transform wallTileContainer, WallSkinAccessor wallSkinAccessor)
        {
            _gridEntityWall = new Grid.GridWall();
            _gridPreviewWall = new Grid.GridWall();
            _gridPlaceholderWall = new Grid.GridWall();
            _wallSkinAccessor = wallSkinAccessor;
            
            // Every handler receives this combined view alongside its own layer, so each handler
            // can read all three layers, not only the one it draws.
            _gridWallCombined = new GridWallCombined(new Grid.GridWall[]
            {
                _gridPreviewWall, _gridPlaceholderWall, _gridEntityWall
            });
            
            // Wall Cut
            _wallCutMaterialManager = new WallCutMaterialManager();
            // A single cut manager, built over the shared material manager, is handed to all three
            // handlers.
            WallCutManager wallCutManager = new WallCutManager(_wallCutMaterialManager);
            
            _mapWallEntityVisualHandler = new MapWallEntityVisualHandler(wallTileContainer, itemDataLoader, mapVisibilityController, _gridEntityWall, _gridWallCombined, mapEntityManager, wallCutManager);
            _mapWallPreviewVisualHandler = new MapWallPreviewVisualHandler(wallTileContainer, itemDataLoader, mapVisibilityController, _gridPreviewWall, _gridWallCombined, mapEntityManager, wallCutManager);
            _mapWallPlaceholderVisualHandler = new MapWallPlaceholderVisualHandler(wallTileContainer, itemDataLoader, mapVisibilityController, _gridPlaceholderWall, _gridWallCombined, mapEntityManager, wallCutManager);
            
            _allVisualHandlers = new MapWallVisualHandler[]
            {
                _mapWallEntityVisualHandler,
                _mapWallPlaceholderVisualHandler,
                _mapWallPreviewVisualHandler
            };
        }

        /// <summary>
        /// Depends on SetupDependencies having filled _allVisualHandlers and created the grids. The
        /// three configs load one after another. The pattern config is used only to build the
        /// pattern manager passed to the handlers. The preview and placeholder grids start empty
        /// here, while the entity grid waits for RefreshEntityWallData.
        /// </summary>
        public async UniTask Init()
        {
            _mapWallItemLoader = new MapWallItemLoader();

            var wallPatternLoader = new SimpleConfigSODataLoader<WallPatternTileConfig>();
            WallPatternTileConfig wallTileConfig = await wallPatternLoader.GetAsync(kWallPatternConfigPath);
            WallPatternManager wallPatternManager = new WallPatternManager(wallTileConfig);
            
            _wallConfigDataLoader = new SimpleConfigSODataLoader<WallConfig>();
            _wallConfig = await _wallConfigDataLoader.GetAsync(kWallConfigPath);
            
            _wallSkinConfigDataLoader = new SimpleConfigSODataLoader<WallSkinConfig>();
            _wallSkinConfig = await _wallSkinConfigDataLoader.GetAsync(kWallSkinConfigPath);
            
            foreach (MapWallVisualHandler visualHandler in _allVisualHandlers)
            {
                visualHandler.SetupDependencies(_wallConfig, _mapWallItemLoader, wallPatternManager, _wallSkinAccessor, _wallSkinConfig);
            }
            
            _gridPreviewWall.RefreshGrid(new DataGridWall());
            _gridPlaceholderWall.RefreshGrid(new DataGridWall());
        }
        /// <summary>
        /// Turning auto-refresh back on does not redraw positions already marked dirty;
        /// RefreshVisuals must be called for that.
        /// </summary>
        public void SetVisualAutoRefresh(bool enabled)
        {
            _visualAutoRefreshEnabled = enabled;
        }
        /// <summary>
        /// Replaces the whole entity layer and always redraws, whatever the auto-refresh setting.
        /// </summary>
        public async UniTask RefreshEntityWallData(DataGridWall gridWallData)
        {
            _gridEntityWall.RefreshGrid(gridWallData);
            await RefreshVisuals();
        }
        /// <summary>
        /// Returns the first match across handlers in array order. wallItems is null when no
        /// handler matches.
        /// </summary>
        public bool TryGetWallItem(DataWallSegmentPosition wallSegmentPosition, out Items.WallItem[] wallItems)
        {
            foreach (var visualHandler in _allVisualHandlers)
            {
                if (visualHandler.TryGetWallItem(wallSegmentPosition, out wallItems))
                {
                    return true;
                }
            }
            wallItems = null;
            return false;
        }
        public bool TryGetWallTiles(GridWallCoordinate wallCoordinate, out IEnumerable<WallTile> wallTiles)
        {
            foreach (var visualHandler in _allVisualHandlers)
            {
                if (visualHandler.TryGetWallTiles(wallCoordinate, out wallTiles))
                {
                    return true;
                }
            }

            wallTiles = null;
            return false;
        }
        /// <summary>
        /// Concatenates the items from every handler, so walls from all three layers are included.
        /// </summary>
        public Items.WallItem[] GetAllWallItems()
        {
            var wallItemList = new List<Items.WallItem>();
            foreach (var visualHandler in _allVisualHandlers)
            {
                wallItemList.AddRange(visualHandler.GetAllItems());
            }

            return wallItemList.ToArray();
        }
        /// <summary>
        /// The event and the return value carry only the segments the grid accepted. For three
        /// inputs where one is rejected, both hold two segments.
        /// </summary>
        public async UniTask<DataWallSegment[]> AddWallEntitySegments(DataWallSegment[] segments)
        {
            var segmentsAdded = await AddWallSegmentsToGrid(segments, _gridEntityWall);
            OnWallSegmentsAdded?.Invoke(segmentsAdded);
            return segmentsAdded;
        }
        public async UniTask<DataWallSegment[]> AddWallPreviewSegments(DataWallSegment[] segments)
        {
            var segmentsAdded = await AddWallSegmentsToGrid(segments, _gridPreviewWall);
            OnPreviewWallSegmentsAdded?.Invoke(segmentsAdded);
            return segmentsAdded;
        }
        public async UniTask<DataWallSegment[]> AddWallPlaceholderSegments(DataWallSegment[] segments)
        {
            var segmentsAdded = await AddWallSegmentsToGrid(segments, _gridPlaceholderWall);
            OnPlaceholderWallSegmentsAdded?.Invoke(segmentsAdded);
            return segmentsAdded;
        }
        /// <summary>
        /// Positions with nothing to remove are left out of both the result and the event.
        /// </summary>
        public async UniTask<DataWallSegment[]> RemoveWallEntitySegments(DataWallSegmentPosition[] segmentPositions)
        {
            var segmentsRemoved = await RemoveWallSegmentsFromGrid(segmentPositions, _gridEntityWall);
            OnWallSegmentsRemoved?.Invoke(segmentsRemoved);
            return segmentsRemoved;
        }
        public async UniTask<DataWallSegment[]> RemoveWallPreviewSegments(DataWallSegmentPosition[] segmentPositions)
        {
            var segmentsRemoved = await RemoveWallSegmentsFromGrid(segmentPositions, _gridPreviewWall);
            OnPreviewWallSegmentsRemoved?.Invoke(segmentsRemoved);
            return segmentsRemoved;
        }
        public async UniTask<DataWallSegment[]> RemoveWallPlaceholderSegments(DataWallSegmentPosition[] segmentPositions)
        {
            var segmentsRemoved = await RemoveWallSegmentsFromGrid(segmentPositions, _gridPlaceholderWall);
            OnPlaceholderWallSegmentsRemoved?.Invoke(segmentsRemoved);
            return segmentsRemoved;
        }
        /// <summary>
        /// Unlike RemoveWallPreviewSegments, clearing raises no removal event.
        /// </summary>
        public async UniTask ClearWallPreviewSegments()
        {
            await ClearWallSegmentsFromGrid(_gridPreviewWall);
        }
        public async UniTask ClearWallPlaceholderSegments()
        {
            await ClearWallSegmentsFromGrid(_gridPlaceholderWall);
        }
        /// <summary>
        /// A position with no segment in the entity layer is ignored silently.
        /// </summary>
        public async UniTask SetSkinOnEntityWall(DataWallSegmentPosition wallSegmentPosition, string skinId)
        {
            await SetWallSkinOnGrid(wallSegmentPosition, skinId, _gridEntityWall);
        }
        public async UniTask SetSkinOnPlaceholderWall(DataWallSegmentPosition wallSegmentPosition, string skinId)
        {
            await SetWallSkinOnGrid(wallSegmentPosition, skinId, _gridPlaceholderWall);
        }
        public async UniTask SetSkinOnPreviewWall(DataWallSegmentPosition wallSegmentPosition, string skinId)
        {
            await SetWallSkinOnGrid(wallSegmentPosition, skinId, _gridPreviewWall);
        }
        /// <summary>
        /// Only loads through the skin accessor; no grid or visual is changed.
        /// </summary>
        public async UniTask<WallSkin> LoadWallSkin(string skinId)
        {
            WallSkin wallSkin = await _wallSkinAccessor.GetAsync(skinId);
            return wallSkin;
        }
        /// <summary>
        /// The cut is registered once with the material manager, then applied on every handler for
        /// each position, since any of the layers may hold a wall there.
        /// </summary>
        public void AddWallCut(IEnumerable<DataWallSegmentPosition> wallPositions, DataWallCut wallCut)
        {
            _wallCutMaterialManager.AddCut(wallCut);
            foreach (var wallPosition in wallPositions)
            {
                foreach (var visualHandler in _allVisualHandlers)
                {
                    visualHandler.AddWallCut(wallPosition, wallCut);
                }
            }
        }
        /// <summary>
        /// Returns the material manager's result. The handlers are updated for every position
        /// whatever that result is.
        /// </summary>
        public bool RemoveWallCut(IEnumerable<DataWallSegmentPosition> wallPositions, DataWallCut wallCut)
        {
            bool cutIdRemoved = _wallCutMaterialManager.RemoveCut(wallCut);
            foreach (var wallPosition in wallPositions)
            {
                foreach (var visualHandler in _allVisualHandlers)
                {
                    visualHandler.RemoveWallCut(wallPosition, wallCut);
                }
            }

            return cutIdRemoved;
        }
        /// <summary>
        /// The null checks allow cleanup to run before SetupDependencies or Init has completed.
        /// </summary>
        public void CleanUp()
        {
            if (_allVisualHandlers != null)
            {
                foreach (MapWallVisualHandler wallVisualHandler in _allVisualHandlers)
                {
                    wallVisualHandler.CleanUp();
                }
            }

            _gridEntityWall?.CleanUp();
            _gridPreviewWall?.CleanUp();
            _gridPlaceholderWall?.CleanUp();
            _mapWallItemLoader?.ReleaseAssets();
        }

        /// <summary>
        /// Requires SetupDependencies to have created the entity grid. Preview and placeholder
        /// walls are not part of the output.
        /// </summary>
        public string GetSerialised()
        {
            string data = _gridEntityWall.GetSerializableModel().Serialize();
            return data;
        }
        // Private methods
        private async UniTask<bool> SetWallSkinOnGrid(DataWallSegmentPosition wallSegmentPosition, string skinId,
            GridWall gridWall)
        {
            // Returns true when the segment exists. If it already has the requested skin, nothing
            // is marked dirty or redrawn. Returns false when the layer has no segment at that
            // position.
            if (gridWall.TryGetWallSegmentPosition(wallSegmentPosition, out var wallSegment))
            {
                if (wallSegment.WallSkin == skinId)
                {
                    return true;
                }

                wallSegment.WallSkin = skinId;
                SetDirtyVisuals(wallSegmentPosition);

                if (_visualAutoRefreshEnabled)
                {
                    await RefreshVisuals();
                }
                
                return true;
            }
            
            return false;
        }
        /// <summary>
        /// Every handler deletes its dirty visuals before any creation starts, so no creation
        /// overlaps another handler's pending deletion. Creation then runs on all handlers
        /// concurrently, and the method completes when all of them have finished.
        /// </summary>
        public async UniTask RefreshVisuals()
        {
            foreach (var visualHandler in _allVisualHandlers)
            {
                visualHandler.RefreshVisualsDelete();
            }

            UniTask[] visualRefreshTasks = new UniTask[_allVisualHandlers.Length];
            for (int i = 0; i < _allVisualHandlers.Length; i++)
            {
                MapWallVisualHandler visualHandler = _allVisualHandlers[i];
                visualRefreshTasks[i] = visualHandler.RefreshVisualsCreate();
            }

            await visualRefreshTasks;
        }
        /// <summary>
        /// Marks the position on all handlers, not only the edited layer's, because each handler
        /// also reads the combined grid of all layers.
        /// </summary>
        private void SetDirtyVisuals(DataWallSegmentPosition wallSegmentPosition)
        {
            foreach (var visualHandler in _allVisualHandlers)
            {
                visualHandler.SetDirty(wallSegmentPosition);
            }
        }
        private async UniTask<DataWallSegment[]> AddWallSegmentsToGrid(DataWallSegment[] segments, GridWall gridWall)
        {
            var segmentsAdded = new List<DataWallSegment>(segments.Length);
            
            foreach (var wallSegment in segments)
            {
                // A segment for which AddWallSegment returns false is neither marked dirty nor
                // included in the result.
                if (gridWall.AddWallSegment(wallSegment))
                {
                    SetDirtyVisuals(wallSegment.Position);
                    segmentsAdded.Add(wallSegment);
                }
            }

            if (_visualAutoRefreshEnabled)
            {
                await RefreshVisuals();
            }
            
            return segmentsAdded.ToArray();
        }
        private async UniTask<DataWallSegment[]> RemoveWallSegmentsFromGrid(DataWallSegmentPosition[] segmentPositions, GridWall gridWall)
        {
            var segmentsRemoved = new List<DataWallSegment>(segmentPositions.Length);
            foreach (var wallSegmentPosition in segmentPositions)
            {
                // A null result means nothing was stored at that position, so it is skipped.
                DataWallSegment removedSegment = gridWall.RemoveWallSegment(wallSegmentPosition);
                if (removedSegment != null)
                {
                    SetDirtyVisuals(wallSegmentPosition);
                    segmentsRemoved.Add(removedSegment);
                }
            }

            if (_visualAutoRefreshEnabled)
            {
                await RefreshVisuals();
            }
            
            return segmentsRemoved.ToArray();
        }
        /// <summary>
        /// Positions are marked dirty before the grid is reset, because afterwards the old segments
        /// can no longer be listed to tell the handlers what to redraw.
        /// </summary>
        private async UniTask ClearWallSegmentsFromGrid(Grid.GridWall gridWall)
        {
            foreach (DataWallSegment wallSegment in gridWall.GetAllSegments())
            {
                SetDirtyVisuals(wallSegment.Position);
            }
            gridWall.RefreshGrid(new DataGridWall());
            
            if (_visualAutoRefreshEnabled)
            {
                await RefreshVisuals();
            }
        }
    }
}
