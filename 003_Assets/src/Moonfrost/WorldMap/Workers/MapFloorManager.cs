/*
 * Keeps three floor-tile layers (saved, placeholder and preview), each a grid of tile data paired
 * with a visual handler in a FloorType. SetupDependencies has to run before Init, because Init
 * hands the entity manager, tile container and skin accessor fields to the visual handler
 * constructors. Init loads the floor config and builds the three grids, plus one combined view of
 * them that every handler receives. The add, remove, skin and clear calls change one layer's grid
 * and raise that layer's event. While auto refresh is on, they then redraw. Most redraw every
 * layer through RefreshAllVisuals, but a skin change redraws only its own layer.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Moonfrost.Data.DataLoading;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers
{
    public class MapFloorManager
    {
        /// <summary>
        /// Addressable path passed to the config loader in Init.
        /// </summary>
        public const string kFloorConfigPath = "Valmedex/FloorConfig";
    
        /// <summary>
        /// The layers stay null until Init runs, and most members dereference them without a check.
        /// CleanUp is the exception, as it uses null-conditional access.
        /// </summary>
        private FloorType _floorSaved;
        private FloorType _floorPlaceholder;
        private FloorType _floorPreview;
    
        /// <summary>
        /// Holds the layers in preview, placeholder, saved order, and RefreshAllVisuals starts a
        /// layer's handler in this order on each pass.
        /// </summary>
        private FloorType[] _allFloorTypes;
    
        /// <summary>
        /// Stacks the three grids in preview, placeholder, saved order and is passed to every
        /// visual handler, so each handler can read tiles from all layers.
        /// </summary>
        private GridFloorCombined _gridFloorCombined;
        private FloorConfig _floorConfig;
        
        private MapEntityManager _mapEntityManager;
        private Transform _floorTileContainer;
        private FloorSkinAccessor _floorSkinAccessor;

        /// <summary>
        /// When false, data changes on the grids are not drawn until the caller runs
        /// RefreshAllVisuals. For example, a caller can turn it off, add several batches, turn it
        /// back on and refresh once.
        /// </summary>
        private bool _visualAutoRefresh = true;
        

        #region Events

        /// <summary>
        /// The Added and Removed events carry only the tiles the grid actually accepted or removed,
        /// so the array can be empty. They fire before any redraw.
        /// </summary>
        public event Action<DataFloorTile[]> OnFloorTilesSavedAdded;
        public event Action<DataFloorTile[]> OnFloorTilesPlaceholderAdded;
        public event Action<DataFloorTile[]> OnFloorTilesPreviewAdded;
        
        public event Action<DataFloorTile[]> OnFloorTilesSavedRemoved;
        public event Action<DataFloorTile[]> OnFloorTilesPlaceholderRemoved;
        public event Action<DataFloorTile[]> OnFloorTilesPreviewRemoved;

        #endregion

        #region Properties

        /// <summary>
        /// These properties throw a NullReferenceException if read before Init has created the
        /// layers.
        /// </summary>
        public IGridFloorRead GridFloorSaved => _floorSaved.GridFloor;
        public IGridFloorRead GridFloorPreview => _floorPreview.GridFloor;
        public IGridFloorRead GridFloorPlaceholder => _floorPlaceholder.GridFloor;
        
        public FloorConfig FloorConfig => _floorConfig;

        #endregion

        #region Initialisation

        public async UniTask Init()
        {
            // Awaits the config first, because every visual handler built below takes it as a
            // constructor argument.
            var configLoader = new SimpleConfigSODataLoader<FloorConfig>();
            this._floorConfig = await configLoader.GetAsync(kFloorConfigPath);
            
            var gridFloorSaved = new GridFloor();
            var gridFloorPlaceholder = new GridFloor();
            var gridFloorPreview = new GridFloor();

            // The array order here is preview, placeholder, saved.
            this._gridFloorCombined = new GridFloorCombined(
                new GridFloor[]
                {
                    gridFloorPreview, 
                    gridFloorPlaceholder, 
                    gridFloorSaved
                });
            
            // Reads _mapEntityManager, _floorTileContainer and _floorSkinAccessor at this point,
            // so they hold whatever SetupDependencies stored, or null if it has not run.
            var floorVisualHandlerSaved = new MapFloorVisualHandler(
                _floorConfig,
                gridFloorSaved,
                _gridFloorCombined,
                _mapEntityManager,
                this._floorTileContainer,
                this._floorSkinAccessor);
            
            this._floorSaved = new FloorType(gridFloorSaved, floorVisualHandlerSaved);

            // The placeholder and preview grids start with empty data here. The saved grid gets
            // its data later through RefreshData.
            gridFloorPlaceholder.RefreshGrid(new DataGridFloor());
            
            var floorVisualHandlerPlaceholder = new MapFloorVisualHandler(
                _floorConfig,
                gridFloorPlaceholder,
                _gridFloorCombined,
                _mapEntityManager, 
                this._floorTileContainer,
                this._floorSkinAccessor);
            
            this._floorPlaceholder = new FloorType(gridFloorPlaceholder, floorVisualHandlerPlaceholder);

            gridFloorPreview.RefreshGrid(new DataGridFloor());
            
            // Preview tiles use a separate handler type. FloorType stores it as a
            // MapFloorVisualHandler, so this type must derive from that class.
            var floorVisualHandlerPreview = new MapFloorPreviewVisualHandler(
                _floorConfig,
                gridFloorPreview,
                _gridFloorCombined,
                _mapEntityManager, 
                this._floorTileContainer,
                this._floorSkinAccessor);
            
            this._floorPreview = new FloorType(gridFloorPreview, floorVisualHandlerPreview);
            
            _allFloorTypes = new[]
            {
                this._floorPreview, this._floorPlaceholder, this._floorSaved
            };
        }

        /// <summary>
        /// Only stores the references. They take effect in the handlers created by a later Init, so
        /// calling this after Init does not reach handlers that already exist.
        /// </summary>
        public void SetupDependencies(
            MapEntityManager mapEntityManager,
            Transform floorTileContainer,
            FloorSkinAccessor floorSkinAccessor)
        {
            this._mapEntityManager = mapEntityManager;
            this._floorTileContainer = floorTileContainer;
            this._floorSkinAccessor = floorSkinAccessor;
        }
        
        #endregion
    
        #region Operations

        /// <summary>
        /// Replaces the whole saved grid and redraws only the saved layer's handler. It does this
        /// regardless of the auto-refresh flag.
        /// </summary>
        public async UniTask RefreshData([NotNull] DataGridFloor dataGridFloor)
        {
            this._floorSaved.GridFloor.RefreshGrid(dataGridFloor);
            await this._floorSaved.FloorVisualHandler.RefreshVisuals();
        }

        /// <summary>
        /// Returns the subset of the input that the saved grid's AddFloorTile accepted. Tiles it
        /// rejects are left out of both the result and the event.
        /// </summary>
        public async UniTask<IEnumerable<DataFloorTile>> AddFloorTilesSaved([NotNull] DataFloorTile[] floorTiles)
        {
            return await AddFloorTilesToGrid(floorTiles, _floorSaved, this.OnFloorTilesSavedAdded);
        }

        public async UniTask<IEnumerable<DataFloorTile>> AddFloorTilesPreview([NotNull] DataFloorTile[] floorTiles)
        {
            return await AddFloorTilesToGrid(floorTiles, _floorPreview,  this.OnFloorTilesPreviewAdded);
        }
        
        public async UniTask<IEnumerable<DataFloorTile>> AddFloorTilesPlaceholder([NotNull] DataFloorTile[] floorTiles)
        {
            return await AddFloorTilesToGrid(floorTiles, _floorPlaceholder, this.OnFloorTilesPlaceholderAdded);
        }

        /// <summary>
        /// Returns the tile data actually removed. Positions with no saved tile are skipped.
        /// </summary>
        public async UniTask<IEnumerable<DataFloorTile>> RemoveFloorTilesSaved([NotNull] GridFloorCoordinate[] floorTilePositions)
        {
            return await RemoveFloorTilesFromGrid(floorTilePositions, _floorSaved, this.OnFloorTilesSavedRemoved);
        }


        public async UniTask<IEnumerable<DataFloorTile>> RemoveFloorTilesPlaceholder([NotNull] GridFloorCoordinate[] floorTilePositions)
        {
            return await RemoveFloorTilesFromGrid(floorTilePositions, _floorPlaceholder, this.OnFloorTilesPlaceholderRemoved);
        }
        
        public async UniTask<IEnumerable<DataFloorTile>> RemoveFloorTilesPreview([NotNull] GridFloorCoordinate[] floorTilePositions)
        {
            return await RemoveFloorTilesFromGrid(floorTilePositions, _floorPreview, this.OnFloorTilesPreviewRemoved);
        }
        
        /// <summary>
        /// The skin id may be null. The helper's bool result is discarded, so a position that has
        /// no tile in this layer changes nothing and reports nothing.
        /// </summary>
        public async UniTask SetFloorSkinSaved([NotNull] GridFloorCoordinate floorPosition, [CanBeNull] string floorSkinId)
        {
            await SetFloorSkinOnGrid(_floorSaved, floorPosition, floorSkinId);
        }
        
        public async UniTask SetFloorSkinPlaceholder([NotNull] GridFloorCoordinate floorPosition, [CanBeNull] string floorSkinId)
        {
            await SetFloorSkinOnGrid(_floorPlaceholder, floorPosition, floorSkinId);
        }
        
        public async UniTask SetFloorSkinPreview([NotNull] GridFloorCoordinate floorPosition, [CanBeNull] string floorSkinId)
        {
            await SetFloorSkinOnGrid(_floorPreview, floorPosition, floorSkinId);
        }

        #endregion
        
        #region Get/Load
        
        /// <summary>
        /// Delegates to the accessor given in SetupDependencies.
        /// </summary>
        public async UniTask<FloorSkin> LoadFloorSkin([NotNull] string skinId)
        {
            return await _floorSkinAccessor.GetAsync(skinId);
        }

        /// <summary>
        /// Covers only the saved layer's components. Preview and placeholder tiles are not
        /// included.
        /// </summary>
        public FloorTileComponent[] GetAllFloorTileComponents()
        {
            return _floorSaved.FloorVisualHandler.GetAllFloorTileComponents();
        }
        
        #endregion
        
        #region Cleanup

        /// <summary>
        /// Clears the grid data of every layer before any handler cleans up its visuals.
        /// </summary>
        public void CleanUp()
        {
            _floorSaved?.GridFloor.CleanUp();
            _floorPreview?.GridFloor.CleanUp();
            _floorPlaceholder?.GridFloor.CleanUp();
            
            _floorSaved?.FloorVisualHandler.CleanUp();
            _floorPreview?.FloorVisualHandler.CleanUp();
            _floorPlaceholder?.FloorVisualHandler.CleanUp();
        }
        #endregion

        /// <summary>
        /// Only the saved layer is serialised, so preview and placeholder tiles are not persisted.
        /// </summary>
        public string GetSerialised()
        {
            var model = _floorSaved.GridFloor.GetSerializableModel();
            return model.Serialize();
        }

        /// <summary>
        /// Checks saved first, then preview, then placeholder. This differs from the combined
        /// grid's order, which puts preview first. When the call returns false, tileData holds
        /// whatever the last lookup set.
        /// </summary>
        public bool TryGetFloorTileData(GridFloorCoordinate floorCoordinate, out DataFloorTile tileData)
        {
            if (_floorSaved.GridFloor.TryGetFloorTile(floorCoordinate, out tileData))
            {
                return true;
            }
            
            if (_floorPreview.GridFloor.TryGetFloorTile(floorCoordinate, out tileData))
            {
                return true;
            }

            if (_floorPlaceholder.GridFloor.TryGetFloorTile(floorCoordinate, out tileData))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Uses the same saved, preview, placeholder priority as TryGetFloorTileData, but looks up
        /// the spawned components instead of the data.
        /// </summary>
        public bool TryGetFloorTile(GridFloorCoordinate floorCoordinate, out FloorTileComponent tileComponent)
        {
            if (_floorSaved.FloorVisualHandler.TryGetFloorTileComponent(floorCoordinate, out tileComponent))
            {
                return true;
            }
            
            if (_floorPreview.FloorVisualHandler.TryGetFloorTileComponent(floorCoordinate, out tileComponent))
            {
                return true;
            }

            if (_floorPlaceholder.FloorVisualHandler.TryGetFloorTileComponent(floorCoordinate, out tileComponent))
            {
                return true;
            }

            return false;
        }

        

        /// <summary>
        /// Empties the preview layer by swapping in blank grid data. No Removed event is raised.
        /// </summary>
        public async UniTask ClearFloorTilePreview()
        {
            await ClearFloorTilesFromGrid(_floorPreview);
        }
        
        public async UniTask ClearFloorTilePlaceholder()
        {
            await ClearFloorTilesFromGrid(_floorPlaceholder);
        }
        
        #region Helpers

        private async UniTask ClearFloorTilesFromGrid(
            FloorType 
                floorType)
        {
            // Swaps in a new empty DataGridFloor instead of removing tiles one by one, so no
            // per-tile results are produced.
            floorType.GridFloor.RefreshGrid(new DataGridFloor());

            if (_visualAutoRefresh)
            {
                // Redraws every layer, not just the cleared one.
                await RefreshAllVisuals();
            }
        }

        public void SetVisualAutoRefresh(bool state)
        {
            this._visualAutoRefresh = state;
        }

        public async UniTask RefreshAllVisuals()
        {
            // The same task array is filled and awaited once per pass.
            var refreshTasks = new UniTask[_allFloorTypes.Length];
            
            // REASON:
            // Pass 1 handles reusing and deleting tiles without any creates. This allows
            // us to guaranteed never need to create more that are already in the pools
            
            for (int i = 0; i < _allFloorTypes.Length; i++)
            {
                var floorType = _allFloorTypes[i];
                refreshTasks[i] = floorType.FloorVisualHandler.RefreshVisualsDelete();	
            }
            
            // Awaiting the array waits for all three delete passes, so the create pass below
            // starts only after every layer has finished returning and reusing tiles.
            await refreshTasks;
                        
            for (int i = 0; i < _allFloorTypes.Length; i++)
            {
                var floorType = _allFloorTypes[i];
                refreshTasks[i] = floorType.FloorVisualHandler.RefreshVisualsCreate();	
            }
            
            await refreshTasks;
        }

        /// <summary>
        /// Returns true when a tile exists at the position and false otherwise. For example, if a
        /// tile has skin "a", asking for "a" returns true at once with no redraw, while asking for
        /// "b" removes the tile, sets the skin, re-adds it and redraws.
        /// </summary>
        private async UniTask<bool> SetFloorSkinOnGrid(FloorType floorType, 
            GridFloorCoordinate floorPosition, string floorSkinId)
        {
            var grid = floorType.GridFloor;
            
            if (grid.TryGetFloorTile(floorPosition, out var floorTileData))
            {
                if (floorTileData.FloorSkin == floorSkinId)
                {
                    return true;
                }

                // Removes the tile by its own Position so the grid entry can be replaced by the
                // re-add below.
                grid.RemoveFloorTile(floorTileData.Position, out var _);
                floorTileData.FloorSkin = floorSkinId;
                grid.AddFloorTile(floorTileData);

                if (_visualAutoRefresh)
                {
                    // Redraws only this layer's handler, unlike add, remove and clear, which
                    // refresh all layers.
                    await floorType.FloorVisualHandler.RefreshVisuals();
                }
                
                return true;
            }

            return false;
        }

        private async UniTask<IEnumerable<DataFloorTile>> AddFloorTilesToGrid(DataFloorTile[] floorTiles, FloorType floorType, Action<DataFloorTile[]> onFloorAdded)
        {
            // Sized for the case where every tile is accepted.
            var floorTilesAdded = new List<DataFloorTile>(floorTiles.Length);
        
            foreach (var floorTile in floorTiles)
            {
                if(floorType.GridFloor.AddFloorTile(floorTile))
                {
                    floorTilesAdded.Add(floorTile);
                }
            }
        
            // Fires even when nothing was added, with an empty array, and before the redraw.
            onFloorAdded?.Invoke(floorTilesAdded.ToArray());

            if (_visualAutoRefresh)
            {
                await RefreshAllVisuals();
            }
        
            return floorTilesAdded;
        }
        
        private async UniTask<IEnumerable<DataFloorTile>> RemoveFloorTilesFromGrid(GridFloorCoordinate[] floorTilePositions, FloorType floorType, Action<DataFloorTile[]> onFloorTilesRemoved)
        {
            var floorTilesRemoved = new List<DataFloorTile>(floorTilePositions.Length);

            foreach (var floorTilePosition in floorTilePositions)
            {
                if (floorType.GridFloor.RemoveFloorTile(floorTilePosition, out var removedTile))
                {
                    floorTilesRemoved.Add(removedTile);
                }
            }

            // Like the add path, this fires before any redraw and may carry an empty array.
            onFloorTilesRemoved?.Invoke(floorTilesRemoved.ToArray());
            
            if (_visualAutoRefresh)
            {
                await RefreshAllVisuals();
            }

            return floorTilesRemoved;
        }

        #endregion
        
        #region Types

        /// <summary>
        /// Pairs one layer's grid with its visual handler. Both are set once in the constructor and
        /// only read after that.
        /// </summary>
        private class FloorType
        {
            private GridFloor _gridFloor;
            private MapFloorVisualHandler _floorVisualHandler;

            public GridFloor GridFloor => _gridFloor;
            public MapFloorVisualHandler FloorVisualHandler => _floorVisualHandler;

            public FloorType(GridFloor gridFloor, MapFloorVisualHandler floorVisualHandler)
            {
                this._gridFloor = gridFloor;
                _floorVisualHandler = floorVisualHandler;
            }

        }
        
        #endregion
    }
}
