/*
 * Runs a drag-to-paint floor tool. While a selection is held, it previews new floor tiles or lifts
 * placeholder tiles under the cursor, and on release it commits the drag as placeholder tiles held
 * by MapFloorManager. StartSelection launches SelectionTask as a fire-and-forget loop that polls
 * BuildModeFloorGridSelector once per frame. FinishSelection only clears the flag that loop
 * watches, so the commit happens on the loop's next pass. Three coordinate-keyed dictionaries
 * track previewed tiles, placeholders added by this tool and placeholders lifted in the current
 * removal drag, and the skin cost calculator is adjusted whenever placeholders are added, lifted
 * or restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using MFAttributes;
using CALVAREN.WorldMap.Data;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.AudioSystem;
using Moonfrost.Items;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Workers;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeBuildFloorTool
    {
        /// <summary>
        /// Net tiles this tool would add: placeholders plus live previews minus tiles lifted in the
        /// current removal drag, e.g. 5 added + 3 previewed − 2 removed gives 6. Keys are
        /// coordinates, so each position counts at most once per dictionary.
        /// </summary>
        public int FloorAddedCount => _floorTilesAdded.Count + _floorsPreviewed.Count - _floorTilesRemoved.Count;

        private BuildModeFloorGridSelector _floorGridSelector;

        private MapFloorManager _mapFloorManager;

        private Dictionary<GridFloorCoordinate, DataFloorTile> _floorsPreviewed = new Dictionary<GridFloorCoordinate, DataFloorTile>();
        private Dictionary<GridFloorCoordinate, DataFloorTile> _floorTilesAdded = new Dictionary<GridFloorCoordinate, DataFloorTile>();
        private Dictionary<GridFloorCoordinate, DataFloorTile> _floorTilesRemoved = new Dictionary<GridFloorCoordinate, DataFloorTile>();
        private string _floorTileId;
        private FloorSkin _floorSkin;
        /// <summary>
        /// True only while placeholder tiles are being added; StartSelection and FinishSelection
        /// are ignored during that time.
        /// </summary>
        private bool _executing;
        private bool _selecting;
        /// <summary>
        /// Last selection array seen by the loop; arrays are compared by reference, so any new
        /// array returned by the selector counts as a change.
        /// </summary>
        private GridFloorCoordinate[] _selectedFloor;
        private Mode _toolMode;
        private AudioManager _audioManager;
        private BuildModeAudioConfig _buildModeAudioConfig;
        private BuildModeFloorSkinCostCalculator _skinCostCalculator;
        
        public BuildModeBuildFloorTool(MapFloorManager mapFloorManager, BuildModeFloorGridSelector floorGridSelector, 
            AudioManager audioManager, BuildModeAudioConfig buildModeAudioConfig, 
            BuildModeFloorSkinCostCalculator skinCostCalculator)
        {
            _mapFloorManager = mapFloorManager;
            _floorGridSelector = floorGridSelector;
            _audioManager = audioManager;
            _buildModeAudioConfig = buildModeAudioConfig;
            _skinCostCalculator = skinCostCalculator;
        }

        /// <summary>
        /// Resetting _selecting lets a running SelectionTask leave its loop, and previews and
        /// placeholders are discarded without waiting for the manager to finish.
        /// </summary>
        public void CleanUp()
        {
            _executing = false;
            _selecting = false;
            _floorTilesRemoved.Clear();
            ClearPreviewFloor().Forget();
            ClearPlaceholderFloor().Forget();
        }

        public async UniTask ClearPlaceholderFloor()
        {
            // The dictionaries are cleared before awaiting the manager, so FloorAddedCount drops
            // to zero at once.
            _floorTilesAdded.Clear();
            _floorsPreviewed.Clear();
            await _mapFloorManager.ClearFloorTilePlaceholder();
            _skinCostCalculator.ClearCosts();
        }

        public void SetFloorTileId(string floorTileId)
        {
            // New preview and placeholder tiles are built from this id and from the skin's Id, so
            // both must be set before a selection starts.
            _floorTileId = floorTileId;
        }
        
        public void SetFloorSkin(FloorSkin floorSkin)
        {
            _floorSkin = floorSkin;
        }

        public void StartSelection()
        {
            if (_executing || _selecting)
                return;
            
            _selecting = true;
            SelectionTask().Forget();
        }

        public void FinishSelection()
        {
            // Only clears the flag; SelectionTask notices after its next yield and performs the
            // commit itself.
            if (_executing || !_selecting)
                return;
            
            _selecting = false;
        }
        
        private async UniTaskVoid SelectionTask()
        {
            _selectedFloor = null;
            _floorGridSelector.StartSelection();
            
            while (_selecting)
            {
                _floorGridSelector.UpdateSelector();

                var newSelectedFloor = _floorGridSelector.GetSelectedFloor();
                
                if (newSelectedFloor != _selectedFloor)
                {
                    // The mode is chosen from the first non-null selection of a drag and kept
                    // until the drag ends, so one drag never mixes adding and removing.
                    if (_selectedFloor == null)
                    {
                        SetToolMode(newSelectedFloor);
                    }
                    _selectedFloor = newSelectedFloor;

                    switch (_toolMode)
                    {
                        case Mode.Add:
                            await ShowPreviewFloor();
                            break;
                        case Mode.Remove:
                            await RemovePlaceHolderFloor();
                            break;
                    }
                }
                    

                // Yields one frame so the loop polls the selector once per frame instead of
                // blocking.
                await UniTask.Yield();
            }
            
            // The final selection is read before the selector is stopped, and this is what gets
            // committed.
            var floorTileCoordinates = _floorGridSelector.GetSelectedFloor();
            _floorGridSelector.StopSelection();

            if (_toolMode == Mode.Add)
            {
                var isValidFloor = IsValidFloor();
                // Previews are always removed on release; placeholder tiles replace them only if
                // the floor is valid.
                await ClearPreviewFloor();

                if (isValidFloor)
                {
                    await AddPlaceholderFloorTiles(floorTileCoordinates);
                }
            }
            else
            {
                if (floorTileCoordinates != null)
                {
                    foreach (var coordinate in floorTileCoordinates)
                    {
                        // Coordinates lifted in this drag stop being tracked as added. Clearing
                        // _floorTilesRemoved then makes the removal final, since nothing is left
                        // to restore.
                        _floorTilesAdded.Remove(coordinate);
                    }
                }

                _floorTilesRemoved.Clear();
            }
        }

        private bool IsValidFloor()
        {
            return true;
        }

        private async UniTask ShowPreviewFloor()
        {
            // Diffs the preview against the selection: for previewed {A,B} and selection {B,C}, C
            // is added, A is removed and B is left untouched.
            var oldFloorTiles = new HashSet<GridFloorCoordinate>(_floorsPreviewed.Keys);
            List<DataFloorTile> floorTilesToPreview = new List<DataFloorTile>();
            
            if (_selectedFloor != null)
            {
                foreach (var coordinate in _selectedFloor)
                {
                    oldFloorTiles.Remove(coordinate);
                    if (!_floorsPreviewed.ContainsKey(coordinate))
                    {
                        floorTilesToPreview.Add(new DataFloorTile(coordinate, _floorTileId, _floorSkin.Id));
                    }
                }
            }

            if (floorTilesToPreview.Count > 0)
            {
                // Only tiles the manager returns are recorded, so any it declines never enter
                // _floorsPreviewed.
                var addedFloorTiles = await _mapFloorManager.AddFloorTilesPreview(floorTilesToPreview.ToArray());
                
                foreach (var floorTile in addedFloorTiles)
                {
                    _floorsPreviewed[floorTile.Position] = floorTile;
                }
            }

            if (oldFloorTiles.Count > 0)
            {
                foreach (var position in oldFloorTiles)
                {
                    _floorsPreviewed.Remove(position);
                }
                await _mapFloorManager.RemoveFloorTilesPreview(oldFloorTiles.ToArray());
            }
        }

        private async UniTask ClearPreviewFloor()
        {
            await _mapFloorManager.RemoveFloorTilesPreview(_floorsPreviewed.Keys.ToArray());
            _floorsPreviewed.Clear();
        }

        private async UniTask AddPlaceholderFloorTiles(GridFloorCoordinate[] floorTileCoordinates)
        {
            if (floorTileCoordinates == null)
                return;
            
            _executing = true;

            var floorTilesToAdd = new List<DataFloorTile>();
            foreach (var coordinate in floorTileCoordinates)
            {
                // Coordinates that already have a saved floor tile are skipped, so committing over
                // existing floor adds nothing there.
                if (!_mapFloorManager.GridFloorSaved.TryGetFloorTile(coordinate, out var _))
                {
                    floorTilesToAdd.Add(new DataFloorTile(coordinate, _floorTileId, _floorSkin.Id));
                }
            }
            var floorTiles = await _mapFloorManager.AddFloorTilesPlaceholder(floorTilesToAdd.ToArray());
            
            // The cost change uses the number of tiles the manager actually returned, not the
            // number requested.
            int addedCount = 0;
            foreach (var floorTile in floorTiles)
            {
                _floorTilesAdded[floorTile.Position] = floorTile;
                addedCount += 1;
            }
            
            _skinCostCalculator.ChangeFloorSkinQuantity(_floorSkin, addedCount);
            PlayFloorPlacedSfx();

            _executing = false;
        }

        private void PlayFloorPlacedSfx()
        {
            if (_floorSkin != null)
            {
                if (!string.IsNullOrEmpty(_floorSkin.AudioSfxPlacementOverride))
                {
                    _audioManager.PlaySFX(_floorSkin.AudioSfxPlacementOverride);
                }
                else
                {
                    var floorPlacedSfx = _buildModeAudioConfig.GetFloorPlacedSFX(_floorSkin.ItemMaterialTag);
                    _audioManager.PlaySFX(floorPlacedSfx);
                }
            }
        }

        private async UniTask RemovePlaceHolderFloor()
        {
            // Starts as every position lifted so far in this drag; positions still under the
            // selection are dropped below, leaving those the cursor has moved off.
            var floorPositionsToRestore = new HashSet<GridFloorCoordinate>(_floorTilesRemoved.Keys);
            
            var removedFloorTilesToAdd = new List<GridFloorCoordinate>();
            if (_selectedFloor != null)
            {
                foreach (var coordinate in _selectedFloor)
                {
                    floorPositionsToRestore.Remove(coordinate);
                    // Only coordinates holding a placeholder tile are lifted, and each lifted tile
                    // is remembered so it can be put back if the drag shrinks, e.g. dragging over
                    // A and B and then back to A restores B.
                    if (_mapFloorManager.GridFloorPlaceholder.TryGetFloorTile(coordinate, out var floorTile))
                    {
                        removedFloorTilesToAdd.Add(coordinate);
                        _floorTilesRemoved[floorTile.Position] = floorTile;
                    }
                }
            }

            if (removedFloorTilesToAdd.Count > 0)
            {
                var floorTiles = await _mapFloorManager.RemoveFloorTilesPlaceholder(removedFloorTilesToAdd.ToArray());
                foreach (var floorTile in floorTiles)
                {
                    // Each lifted tile lowers its own skin's quantity by one, so tiles of mixed
                    // skins are costed separately.
                    await _skinCostCalculator.ChangeFloorSkinQuantity(floorTile.FloorSkin, -1);
                }
            }

            if (floorPositionsToRestore.Count > 0)
            {
                var floorTilesToRestore = new List<DataFloorTile>();
                foreach (var position in floorPositionsToRestore)
                {
                    var floorTile = _floorTilesRemoved[position];
                    floorTilesToRestore.Add(floorTile);
                    _floorTilesRemoved.Remove(position);
                }
                var restoredFloorTiles = await _mapFloorManager.AddFloorTilesPlaceholder(floorTilesToRestore.ToArray());
                foreach (var floorTile in restoredFloorTiles)
                {
                    await _skinCostCalculator.ChangeFloorSkinQuantity(floorTile.FloorSkin, 1);
                }
            }
        }

        private void SetToolMode(GridFloorCoordinate[] selectedFloor)
        {
            // Starts true, so a selection made entirely of existing placeholder tiles picks
            // Remove; one coordinate without a placeholder switches to Add, and an empty selection
            // picks Remove.
            var isExistingFloor = true;
            foreach (var coordinate in selectedFloor)
            {
                if (!_mapFloorManager.GridFloorPlaceholder.TryGetFloorTile(coordinate, out var _))
                {
                    isExistingFloor = false;
                    break;
                }
            }

            _toolMode = isExistingFloor ? Mode.Remove : Mode.Add;
        }

        private enum Mode
        {
            Add,
            Remove
        }
    }
}
