/*
 * Turns a drag selection on the floor grid into placeholder floor tiles painted with the chosen
 * skin, or removes placeholders again. While a drag lasts, a selection loop polls the floor tile
 * selector once per frame. Each time the selected coordinate array changes, it either adds and
 * reskins placeholders or removes and restores them, depending on the mode fixed at the start of
 * the drag. Every add, reskin, remove or restore is mirrored in the skin cost calculator, with
 * tiles recorded in the session tracker counted back in or out, and a painting sound is played.
 * The skin must be set with SetFloorSkin before a selection starts.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.Audio.Data;
using Moonfrost.AudioSystem;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Workers;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModePaintFloorTool
    {
        /// <summary>
        /// Chosen once per drag from the first selection and kept until the drag ends, so one
        /// gesture never mixes painting and erasing.
        /// </summary>
        private enum Mode
        {
            Add,
            Remove
        }

        private BuildModeFloorTileSelector _floorTileSelector;
        private MapFloorManager _mapFloorManager;
        private bool _selecting;
        /// <summary>
        /// Bumped by each StartSelection; a loop that sees a different value than the one it
        /// captured stops, which ends an older loop when a new drag begins.
        /// </summary>
        private int _selectionVersion;
        /// <summary>
        /// True while a selection loop body is active; a newly started loop waits on it so two
        /// loops never edit placeholders at once.
        /// </summary>
        private bool _selectionLoopRunning;
        
        /// <summary>
        /// The selector's array from the previous pass, null at the start of each drag, which is
        /// how the loop recognises the drag's first selection.
        /// </summary>
        private GridFloorCoordinate[] _selectedFloor;

        /// <summary>
        /// Placeholders created by the current drag in Add mode; on each pass these are the
        /// candidates for removal when they leave the selection. Cleared when the drag ends.
        /// </summary>
        private Dictionary<GridFloorCoordinate, DataFloorTile> _floorTilesSelected =
            new Dictionary<GridFloorCoordinate, DataFloorTile>();
        
        /// <summary>
        /// Placeholders this tool has added, kept across drags and emptied only by
        /// ClearPlaceholderFloors.
        /// </summary>
        private Dictionary<GridFloorCoordinate, DataFloorTile> _floorTilesAdded =
            new Dictionary<GridFloorCoordinate, DataFloorTile>();
        /// <summary>
        /// Placeholders erased during the current drag in Remove mode, keyed by position, so they
        /// can be put back if the selection shrinks away from them.
        /// </summary>
        private Dictionary<GridFloorCoordinate, DataFloorTile> _floorTilesRemoved =
            new Dictionary<GridFloorCoordinate, DataFloorTile>();

        /// <summary>
        /// Scratch sets reused by AddPlaceholderFloors and emptied at the end of each pass.
        /// </summary>
        private HashSet<GridFloorCoordinate> _floorTileRemoveList = new HashSet<GridFloorCoordinate>();
        private HashSet<DataFloorTile> _floorTileAddList = new HashSet<DataFloorTile>();
        private HashSet<DataFloorTile> _floorTileEditList = new HashSet<DataFloorTile>();
        
        private Mode _toolMode;
        private FloorSkin _floorSkin;
        
        private AudioManager _audioManager;
        private BuildModeAudioConfig _buildModeAudioConfig;
        private BuildModeFloorSkinCostCalculator _floorSkinCostCalculator;
        private BuildModeSessionTracker _buildModeSessionTracker;

        public BuildModePaintFloorTool(MapFloorManager mapFloorManager, BuildModeFloorTileSelector floorTileSelector,
            AudioManager audioManager, BuildModeAudioConfig buildModeAudioConfig, BuildModeFloorSkinCostCalculator floorSkinCostCalculator, BuildModeSessionTracker buildModeSessionTracker)
        {
            _mapFloorManager = mapFloorManager;
            _floorTileSelector = floorTileSelector;
            _audioManager = audioManager;
            _buildModeAudioConfig = buildModeAudioConfig;
            _floorSkinCostCalculator = floorSkinCostCalculator;
            _buildModeSessionTracker = buildModeSessionTracker;
        }

        /// <summary>
        /// Clears the selection flag so a running loop exits at its next check, drops drag
        /// bookkeeping and cost totals, and starts clearing placeholders without waiting for it to
        /// finish.
        /// </summary>
        public void CleanUp()
        {
            _selecting = false;
            _floorTilesRemoved.Clear();
            _floorTilesSelected.Clear();
            _floorSkinCostCalculator.ClearCosts();
            ClearPlaceholderFloors().Forget();
        }

        public void SetFloorSkin(FloorSkin floorSkin)
        {
            _floorSkin = floorSkin;
        }

        /// <summary>
        /// Empties the local record first, then awaits removal of every placeholder tile from the
        /// map floor manager.
        /// </summary>
        public async UniTask ClearPlaceholderFloors()
        {
            _floorTilesAdded.Clear();
            await _mapFloorManager.ClearFloorTilePlaceholder();
        }
        

        /// <summary>
        /// Ignored while already selecting; otherwise starts a new loop under a fresh version
        /// number.
        /// </summary>
        public void StartSelection()
        {
            if (_selecting)
            {
                return;
            }
            _selecting = true;
            ++_selectionVersion;
            SelectionTask().Forget();
        }

        /// <summary>
        /// Only lowers the flag; the loop notices on its next pass, then stops the selector and
        /// clears the drag state.
        /// </summary>
        public void FinishSelection()
        {
            if (!_selecting)
            {
                return;
            }
            _selecting = false;
        }

        private async UniTaskVoid SelectionTask()
        {
            int version = _selectionVersion;
            // A previous loop may still be inside an awaited add or remove; waiting frame by frame
            // keeps the two from overlapping.
            while (_selectionLoopRunning)
            {
                await UniTask.Yield();
            }
            _selectionLoopRunning = true;
            
            _selectedFloor = null;
            
            // Exits when the drag finishes or when a newer StartSelection has bumped the version.
            while (_selecting && version == _selectionVersion)
            {
                _floorTileSelector.UpdateSelector();

                if (!_floorTileSelector.Selecting)
                {
                    _floorTileSelector.StartSelection();
                }

                // If the selector still did not start this frame, nothing is read; the loop tries
                // again next frame.
                if (!_floorTileSelector.Selecting)
                {
                    await UniTask.Yield();
                }
                else
                {
                    GridFloorCoordinate[] currentSelectedFloor = _floorTileSelector.GetSelectedFloor();
                
                    // This is a reference comparison, so work runs only when the selector hands
                    // back a different array instance, not when the contents differ.
                    if (currentSelectedFloor != _selectedFloor)
                    {
                        // Only the first selection of a drag sets the mode.
                        if (_selectedFloor == null)
                        {
                            SetToolMode(currentSelectedFloor);
                        }
                        
                        _selectedFloor = currentSelectedFloor;
                    
                        switch (_toolMode)
                        {
                            case Mode.Add:
                                await AddPlaceholderFloors();
                                break;
                            case Mode.Remove:
                                await RemovePlaceHolderFloor();
                                break;
                        }
                    }

                    await UniTask.Yield();
                }
            }
            
            // Once the drag ends, per-drag records are cleared; _floorTilesAdded is kept so the
            // placeholders stay tracked.
            _floorTileSelector.StopSelection();
            _floorTilesSelected.Clear();
            _floorTilesRemoved.Clear();
            _selectionLoopRunning = false;
        }

        /// <summary>
        /// Remove mode is picked as soon as any selected coordinate already holds a placeholder
        /// with the current skin; otherwise Add. Starting a drag on freshly painted floor therefore
        /// erases it.
        /// </summary>
        private void SetToolMode(GridFloorCoordinate[] selectedFloor)
        {
            foreach (GridFloorCoordinate gridFloorCoordinate in selectedFloor)
            {
                if (_mapFloorManager.GridFloorPlaceholder.TryGetFloorTile(gridFloorCoordinate, out DataFloorTile floorTile))
                {
                    if (floorTile.FloorSkin == _floorSkin.Id)
                    {
                        _toolMode = Mode.Remove;
                        return;
                    }
                }
            }
            
            _toolMode = Mode.Add;
        }

        /// <summary>
        /// Brings the placeholders in line with the current selection: coordinates that left the
        /// selection lose their placeholder, new ones are added or reskinned, and the skin costs
        /// follow each change.
        /// </summary>
        private async UniTask AddPlaceholderFloors()
        {
            if (_selectedFloor == null)
            {
                return;
            }

            if (_floorSkin == null)
            {
                return;
            }
            
            // Every tile this drag painted starts as a removal candidate, and those still selected
            // are struck off below. Example: previous selection {A,B,C}, current {B,C,D}: only A
            // stays in the remove set, and D is checked for adding.
            foreach (GridFloorCoordinate previouslySelectedFloor in _floorTilesSelected.Keys)
            {
                _floorTileRemoveList.Add(previouslySelectedFloor);
            }
            
            _floorTileAddList.Clear();
            _floorTileEditList.Clear();
            foreach (GridFloorCoordinate floorCoordinate in _selectedFloor)
            {
                // Only coordinates with a saved tile whose skin differs are painted; a coordinate
                // with no saved tile, or one already saved with this skin, gets nothing.
                if (_mapFloorManager.GridFloorSaved.TryGetFloorTile(floorCoordinate, out DataFloorTile dataFloorTileSaved))
                {
                    if (dataFloorTileSaved.FloorSkin != _floorSkin.Id)
                    {
                        if (_mapFloorManager.GridFloorPlaceholder.TryGetFloorTile(floorCoordinate, out DataFloorTile dataFloorTilePlaceholder))
                        {
                            // Already placeholder but different floor
                            _floorTileEditList.Add(dataFloorTilePlaceholder);
                        }
                        else
                        {
                            _floorTileAddList.Add(new DataFloorTile(floorCoordinate, string.Empty, _floorSkin.Id));
                        }
                    }
                }
                
                // A coordinate inside the current selection is never removed, whether or not it
                // was painted in this pass.
                _floorTileRemoveList.Remove(floorCoordinate);
            }
            
            // Auto refresh is off during the batch, and the visuals are refreshed once at the end.
            _mapFloorManager.SetVisualAutoRefresh(false);

            foreach (DataFloorTile floorTileEdit in _floorTileEditList)
            {
                // Update quantity
                if (floorTileEdit.FloorSkin != _floorSkin.Id)
                {
                    await _floorSkinCostCalculator.ChangeFloorSkinQuantity(floorTileEdit.FloorSkin, -1);
                    await _mapFloorManager.SetFloorSkinPlaceholder(floorTileEdit.Position, _floorSkin.Id);
                    _floorSkinCostCalculator.ChangeFloorSkinQuantity(_floorSkin, 1);
                }
            }
            
            if (_floorTileAddList.Count > 0)
            {
                // The returned tiles, not the requested ones, drive the bookkeeping, so costs
                // follow what the manager actually added.
                IEnumerable<DataFloorTile> dataFloorTiles = await _mapFloorManager.AddFloorTilesPlaceholder(_floorTileAddList.ToArray());
                
                int floorTilesAddedCount = 0;
                foreach (DataFloorTile dataFloorTile in dataFloorTiles)
                {
                    _floorTilesAdded[dataFloorTile.Position] = dataFloorTile;
                    _floorTilesSelected[dataFloorTile.Position] = dataFloorTile;
                    // A tile the session tracker already holds at this position is being covered,
                    // so its skin count drops by one. Example: 3 tiles added, one over a tracked
                    // skin X: X goes -1 and the current skin goes +3.
                    if (_buildModeSessionTracker.TryGetAddedFloor(dataFloorTile.Position, out DataFloorTile previouslyAddedFloorTile))
                    {
                        await _floorSkinCostCalculator.ChangeFloorSkinQuantity(previouslyAddedFloorTile.FloorSkin, -1);
                    }
                    ++floorTilesAddedCount;
                }
                
                _floorSkinCostCalculator.ChangeFloorSkinQuantity(_floorSkin, floorTilesAddedCount);
            }

            if (_floorTileRemoveList.Count > 0)
            {
                // Placeholders that left the selection are removed. Each returned tile lowers its
                // own skin's count and gives a tracked tile at that position its count back.
                IEnumerable<DataFloorTile> dataFloorTiles = await _mapFloorManager.RemoveFloorTilesPlaceholder(_floorTileRemoveList.ToArray());
                
                foreach (DataFloorTile floorTileEdit in dataFloorTiles)
                {
                    _floorTilesAdded.Remove(floorTileEdit.Position);
                    _floorTilesSelected.Remove(floorTileEdit.Position);
                    await _floorSkinCostCalculator.ChangeFloorSkinQuantity(floorTileEdit.FloorSkin, -1);
                    
                    if (_buildModeSessionTracker.TryGetAddedFloor(floorTileEdit.Position, out DataFloorTile previouslyAddedFloorTile))
                    {
                        await _floorSkinCostCalculator.ChangeFloorSkinQuantity(previouslyAddedFloorTile.FloorSkin, 1);
                    }
                }
            }
            
            
            // Refresh once, then turn auto refresh back on for later single changes.
            await _mapFloorManager.RefreshAllVisuals();
            _mapFloorManager.SetVisualAutoRefresh(true);

            // Played on every pass that reaches this point, even if nothing changed.
            PlayFloorPaintedSfx(_floorSkin);
            
            // The remove set is not cleared at the start of a pass, so this end-of-pass clear
            // keeps stale candidates out of the next pass.
            _floorTileRemoveList.Clear();
            _floorTileAddList.Clear();
            _floorTileEditList.Clear();
        }
        
        /// <summary>
        /// A skin's own sound id overrides the config lookup by material tag; with no skin, or with
        /// no override and no config, nothing plays.
        /// </summary>
        private void PlayFloorPaintedSfx(FloorSkin floorSkin)
        {
            if (floorSkin != null)
            {
                // If the override is set, use it instead of the config
                if (!string.IsNullOrEmpty(floorSkin.AudioSfxPaintingOverride))
                {
                    _audioManager.PlaySFX(floorSkin.AudioSfxPaintingOverride, null);
                }
                else if (_buildModeAudioConfig != null)
                {
                    AudioSFXConfigBase sfxConfig = _buildModeAudioConfig.GetFloorPaintingSFX(floorSkin.ItemMaterialTag);
                    _audioManager.PlaySFX(sfxConfig, null);
                }
            }
        }

        /// <summary>
        /// Erases placeholders under the selection and puts back any erased earlier in this drag
        /// that are no longer selected. Example: the drag covered A and B, both erased; it shrinks
        /// to A, so B's stored tile is added again.
        /// </summary>
        private async UniTask RemovePlaceHolderFloor()
        {
            // Starts with everything erased in this drag; any coordinate still selected is struck
            // off below.
            HashSet<GridFloorCoordinate> floorCoordinatesToRestore =
                new HashSet<GridFloorCoordinate>(_floorTilesRemoved.Keys);
   
            List<GridFloorCoordinate> floorTileToRemoveList = new List<GridFloorCoordinate>();
            if (_selectedFloor != null)
            {
                foreach (GridFloorCoordinate floorCoordinate in _selectedFloor)
                {
                    floorCoordinatesToRestore.Remove(floorCoordinate);
                    // A coordinate erased earlier in this drag has no placeholder anymore, so it
                    // is skipped here but, being struck from the restore set, stays erased.
                    if (_mapFloorManager.GridFloorPlaceholder.TryGetFloorTile(floorCoordinate, out DataFloorTile floorTile))
                    {
                        floorTileToRemoveList.Add(floorCoordinate);
                        // The erased tile is kept with its skin so a restore brings back the same
                        // tile.
                        _floorTilesRemoved[floorTile.Position] = floorTile;
                    }
                }
            }
            
            // Needed for sfx
            string floorSkinToPlaySfx = null;
            if (floorTileToRemoveList.Count > 0)
            {
                IEnumerable<DataFloorTile> removedFloorTiles = await _mapFloorManager.RemoveFloorTilesPlaceholder(floorTileToRemoveList.ToArray());

                foreach (DataFloorTile removedFloorTile in removedFloorTiles)
                {
                    _floorTilesAdded.Remove(removedFloorTile.Position);
                    // Each erased tile lowers its own skin's count, and a tile tracked by the
                    // session at that position is counted back in.
                    await _floorSkinCostCalculator.ChangeFloorSkinQuantity(removedFloorTile.FloorSkin, -1);
                    if (_buildModeSessionTracker.TryGetAddedFloor(removedFloorTile.Position, out DataFloorTile previouslyAddedFloorTile))
                    {
                        await _floorSkinCostCalculator.ChangeFloorSkinQuantity(previouslyAddedFloorTile.FloorSkin, 1);
                    }

                    // The sound uses the first erased tile's saved skin, which is the floor that
                    // shows again; failing that, the first restored tile's skin below.
                    if (string.IsNullOrEmpty(floorSkinToPlaySfx))
                    {
                        if (_mapFloorManager.GridFloorSaved.TryGetFloorTile(removedFloorTile.Position, out DataFloorTile savedFloorTile))
                        {
                            floorSkinToPlaySfx = savedFloorTile.FloorSkin;
                        }
                    }
                }
            }

            if (floorCoordinatesToRestore.Count > 0)
            {
                List<DataFloorTile> floorTilesToRestoreList = new List<DataFloorTile>();
                foreach (GridFloorCoordinate floorCoordinate in floorCoordinatesToRestore)
                {
                    // Every coordinate in the restore set came from _floorTilesRemoved's keys and
                    // is removed only here, so the lookup finds it.
                    DataFloorTile floorTilePreviouslyRemoved = _floorTilesRemoved[floorCoordinate];
                    floorTilesToRestoreList.Add(floorTilePreviouslyRemoved);
                    _floorTilesRemoved.Remove(floorCoordinate);
                }

                IEnumerable<DataFloorTile> addedFloorTiles = await _mapFloorManager.AddFloorTilesPlaceholder(floorTilesToRestoreList.ToArray());
                int floorTilesRestoredCount = 0;
                foreach (DataFloorTile addedFloorTile in addedFloorTiles)
                {
                    _floorTilesAdded[addedFloorTile.Position] = addedFloorTile;
                    // Restoring covers any tracked tile again: its skin goes -1 and the restored
                    // skin +1.
                    if (_buildModeSessionTracker.TryGetAddedFloor(addedFloorTile.Position, out DataFloorTile previouslyAddedFloorTile))
                    {
                        await _floorSkinCostCalculator.ChangeFloorSkinQuantity(previouslyAddedFloorTile.FloorSkin, -1);
                    }
                    await _floorSkinCostCalculator.ChangeFloorSkinQuantity(addedFloorTile.FloorSkin, 1);
                    ++floorTilesRestoredCount;

                    if (string.IsNullOrEmpty(floorSkinToPlaySfx))
                    {
                        floorSkinToPlaySfx = addedFloorTile.FloorSkin;
                    }
                }
            }

            // The skin is looked up by id before playing, since the sound helper needs the skin
            // object for its override or material tag.
            if (!string.IsNullOrEmpty(floorSkinToPlaySfx))
            {
                FloorSkin floorSkin = await _mapFloorManager.LoadFloorSkin(floorSkinToPlaySfx);
                PlayFloorPaintedSfx(floorSkin);
            }
        }
    }
}
