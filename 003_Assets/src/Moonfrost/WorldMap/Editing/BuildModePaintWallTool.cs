/*
 * Paints wall segments from a drag selection as placeholder walls in the chosen wall skin, or
 * erases them again. StartSelection launches a per-frame loop that reads the wall tile selector.
 * When the selected segment array changes, the loop either adds and reskins placeholders or
 * removes and later restores them, depending on the mode chosen by the drag's first selection. The
 * wall skin cost calculator and the session tracker are kept in step with every segment that
 * appears, disappears or changes skin, and a painting sound follows each pass. SetWallSkin must be
 * called before a drag begins.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Moonfrost.Audio.Data;
using Moonfrost.AudioSystem;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Workers;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModePaintWallTool
    {
        /// <summary>
        /// Chosen from the first selection of each drag and kept until that drag ends.
        /// </summary>
        private enum Mode
        {
            Add,
            Remove
        }
        
        private Mode _toolMode;

        private BuildModeWallTileSelector _wallTileSelector;
        private MapWallManager _mapWalls;
        private bool _selecting;
        /// <summary>
        /// Each StartSelection increments it; a loop exits once its captured copy no longer
        /// matches, so a new drag retires any older loop.
        /// </summary>
        private int _selectionVersion;
        /// <summary>
        /// Set while a loop body runs; a new loop spins on it so placeholder edits from two drags
        /// never interleave.
        /// </summary>
        private bool _selectionLoopRunning;
        
        /// <summary>
        /// The segment array seen on the previous pass; null marks the first pass of a drag.
        /// </summary>
        private DataWallSegmentPosition[] _selectedWall;
        
        private WallSkin _wallSkin;

        /// <summary>
        /// Segments placed by the current drag in Add mode, used each pass to find segments that
        /// have left the selection. Cleared at the end of the drag.
        /// </summary>
        private Dictionary<DataWallSegmentPosition, DataWallSegment> _wallSegmentsSelected =
            new Dictionary<DataWallSegmentPosition, DataWallSegment>();
        
        /// <summary>
        /// All placeholder segments this tool has placed; cleared only by ClearPlaceholderWalls.
        /// </summary>
        private Dictionary<DataWallSegmentPosition, DataWallSegment> _wallSegmentsAdded =
            new Dictionary<DataWallSegmentPosition, DataWallSegment>();
        
        /// <summary>
        /// Segments erased during the current drag, kept by position so they can be placed again if
        /// the selection moves off them.
        /// </summary>
        private Dictionary<DataWallSegmentPosition, DataWallSegment> _wallSegmentsRemoved =
            new Dictionary<DataWallSegmentPosition, DataWallSegment>();

        /// <summary>
        /// Per-pass scratch sets for AddPlaceholderWalls, emptied when the pass ends.
        /// </summary>
        private HashSet<DataWallSegmentPosition> _wallSegmentRemoveList = new HashSet<DataWallSegmentPosition>();
        private HashSet<DataWallSegment> _wallSegmentAddList = new HashSet<DataWallSegment>();
        private HashSet<DataWallSegment> _wallSegmentEditList = new HashSet<DataWallSegment>();
        
        private AudioManager _audioManager;
        private BuildModeAudioConfig _buildModeAudioConfig;
        private BuildModeWallSkinCostCalculator _wallSkinCostCalculator;
        private BuildModeSessionTracker _buildModeSessionTracker;

        public BuildModePaintWallTool(MapWallManager mapWallManager, BuildModeWallTileSelector wallTileSelector, AudioManager audioManager, BuildModeAudioConfig buildModeAudioConfig, BuildModeWallSkinCostCalculator wallSkinCostCalculator, BuildModeSessionTracker buildModeSessionTracker)
        {
            _mapWalls = mapWallManager;
            _wallTileSelector = wallTileSelector;
            _audioManager = audioManager;
            _buildModeAudioConfig = buildModeAudioConfig;
            _wallSkinCostCalculator = wallSkinCostCalculator;
            _buildModeSessionTracker = buildModeSessionTracker;
        }
        
        /// <summary>
        /// Lowering the flag ends a running loop at its next check. Drag records and cost totals
        /// are dropped, and placeholder clearing is started without being awaited.
        /// </summary>
        public void CleanUp()
        {
            _selecting = false;
            _wallSegmentsRemoved.Clear();
            _wallSegmentsSelected.Clear();
            _wallSkinCostCalculator.ClearCosts();
            ClearPlaceholderWalls().Forget();
        }
        
        public void SetWallSkin(WallSkin wallSkin)
        {
            _wallSkin = wallSkin;
        }
        
        /// <summary>
        /// Forgets the local record of placed segments and awaits clearing all placeholder segments
        /// in the wall manager.
        /// </summary>
        public async UniTask ClearPlaceholderWalls()
        {
            _wallSegmentsAdded.Clear();
            await _mapWalls.ClearWallPlaceholderSegments();
        }

        /// <summary>
        /// Does nothing mid-drag; otherwise a new version is issued and a loop started.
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
        /// Only clears the flag; the loop performs the stop and cleanup itself.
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
            // Waits, one frame at a time, until any previous loop has finished its cleanup.
            while (_selectionLoopRunning)
            {
                await UniTask.Yield();
            }
            _selectionLoopRunning = true;
            
            _selectedWall = null;
            
            while (_selecting && version == _selectionVersion)
            {
                _wallTileSelector.UpdateSelector();

                if (!_wallTileSelector.Selecting)
                {
                    _wallTileSelector.StartSelection();
                }

                // The selector may refuse to start this frame; the loop then yields and retries.
                if (!_wallTileSelector.Selecting)
                {
                    await UniTask.Yield();
                }
                else
                {   
                    DataWallSegmentPosition[] currentSelectedWall = _wallTileSelector.GetSelectedWallSegments();
                
                    // Reference inequality: a pass runs only when the selector returns a new array
                    // object.
                    if (currentSelectedWall != _selectedWall)
                    {
                        if (_selectedWall == null)
                        {
                            // The mode is decided once, from the first selection of the drag.
                            SetToolMode(currentSelectedWall);
                        }
                        
                        _selectedWall = currentSelectedWall;
                    
                        switch (_toolMode)
                        {
                            case Mode.Add:
                                await AddPlaceholderWalls();
                                break;
                            case Mode.Remove:
                                await RemovePlaceHolderWall();
                                break;
                        }
                    }

                    await UniTask.Yield();
                }
            }
            
            // Ends the selector and forgets per-drag records; _wallSegmentsAdded persists so the
            // placed segments stay tracked.
            _wallTileSelector.StopSelection();
            _wallSegmentsSelected.Clear();
            _wallSegmentsRemoved.Clear();
            _selectionLoopRunning = false;
        }

        /// <summary>
        /// Remove mode if any selected position already has a placeholder segment with the current
        /// skin, otherwise Add.
        /// </summary>
        private void SetToolMode(DataWallSegmentPosition[] selectedWall)
        {
            bool paintRemove = false;
            
            foreach (DataWallSegmentPosition wallPosition in selectedWall)
            {
                if (_mapWalls.GridPlaceholderWall.TryGetWallSegmentPosition(wallPosition, out DataWallSegment wallSegment))
                {
                    if (wallSegment.WallSkin == _wallSkin.Id)
                    {
                        paintRemove = true;
                        break;
                    }
                }
            }

            _toolMode = paintRemove ? Mode.Remove : Mode.Add;
        }
        
        /// <summary>
        /// Brings the placeholder walls in line with the current selection, adjusting skin
        /// quantities for each segment changed.
        /// </summary>
        private async UniTask AddPlaceholderWalls()
        {
            if (_selectedWall == null)
            {
                return;
            }

            if (_wallSkin == null)
            {
                return;
            }
            
            // Segments placed earlier in this drag become removal candidates; the loop below
            // strikes off those still selected. Example: {P,Q} before, {Q,R} now: P is removed and
            // R is considered for placement.
            foreach (DataWallSegmentPosition previouslySelectedWallPosition in _wallSegmentsSelected.Keys)
            {
                _wallSegmentRemoveList.Add(previouslySelectedWallPosition);
            }
            
            _wallSegmentAddList.Clear();
            _wallSegmentEditList.Clear();
            foreach (DataWallSegmentPosition wallPosition in _selectedWall)
            {
                _mapWalls.GridEntityWall.TryGetWallSegmentPosition(wallPosition,
                    out DataWallSegment dataWallSegmentSaved);
                // Unlike floors, a position with no entity wall is also painted; only a segment
                // already in the current skin is left alone.
                if (dataWallSegmentSaved == null || dataWallSegmentSaved.WallSkin != _wallSkin.Id)
                {
                    if (_mapWalls.GridPlaceholderWall.TryGetWallSegmentPosition(wallPosition,
                            out DataWallSegment dataWallSegmentPlaceholder))
                    {
                        // Already placeholder but different wall
                        _wallSegmentEditList.Add(dataWallSegmentPlaceholder);
                    }
                    else
                    {
                        _wallSegmentAddList.Add(new DataWallSegment(wallPosition, string.Empty, _wallSkin.Id));
                    }
                }
                
                // Still-selected positions survive whether or not they needed painting.
                _wallSegmentRemoveList.Remove(wallPosition);
            }

            // Visuals refresh once after the whole batch instead of after each change.
            _mapWalls.SetVisualAutoRefresh(false);
            
            foreach (DataWallSegment wallSegmentEdit in _wallSegmentEditList)
            {
                // Update quantity
                if (wallSegmentEdit.WallSkin != _wallSkin.Id)
                {
                    await _wallSkinCostCalculator.ChangeWallSkinQuantity(wallSegmentEdit.WallSkin, -1);
                    await _mapWalls.SetSkinOnPlaceholderWall(wallSegmentEdit.Position, _wallSkin.Id);
                    _wallSkinCostCalculator.ChangeWallSkinQuantity(_wallSkin, 1);
                }
            }
            
            // Called even when the add set is empty; quantities come from the segments the manager
            // returns.
            DataWallSegment[] segmentsAdded =  await _mapWalls.AddWallPlaceholderSegments(_wallSegmentAddList.ToArray());
            foreach (DataWallSegment wallSegmentAdded in segmentsAdded)
            {
                _wallSegmentsAdded[wallSegmentAdded.Position] = wallSegmentAdded;
                _wallSegmentsSelected[wallSegmentAdded.Position] = wallSegmentAdded;
                // A session-tracked segment at this position is being covered, so its skin loses
                // one. The current skin then gains one per returned segment, e.g. 4 placed, one
                // over tracked skin Y: Y -1, current +4.
                if (_buildModeSessionTracker.TryGetAddedWall(wallSegmentAdded.Position, out DataWallSegment previouslyAddedWall))
                {
                    await _wallSkinCostCalculator.ChangeWallSkinQuantity(previouslyAddedWall.WallSkin, -1);
                }
            }
            _wallSkinCostCalculator.ChangeWallSkinQuantity(_wallSkin, segmentsAdded.Length);

            // Segments that left the selection are taken down; each lowers its own skin's count
            // and returns one to a tracked segment at that position.
            DataWallSegment[] wallSegments =  await _mapWalls.RemoveWallPlaceholderSegments(_wallSegmentRemoveList.ToArray());
            foreach (DataWallSegment wallSegmentRemoved in wallSegments)
            {
                _wallSegmentsAdded.Remove(wallSegmentRemoved.Position);
                _wallSegmentsSelected.Remove(wallSegmentRemoved.Position);
                await _wallSkinCostCalculator.ChangeWallSkinQuantity(wallSegmentRemoved.WallSkin, -1);
                if (_buildModeSessionTracker.TryGetAddedWall(wallSegmentRemoved.Position, out DataWallSegment previouslyAddedWall))
                {
                    await _wallSkinCostCalculator.ChangeWallSkinQuantity(previouslyAddedWall.WallSkin, 1);
                }
            }

            // One refresh for the batch, then auto refresh is back on.
            await _mapWalls.RefreshVisuals();
            _mapWalls.SetVisualAutoRefresh(true);

            // Plays after every pass that gets this far, whether or not segments changed.
            PlayWallPaintedSfx(_wallSkin);
            
            // The remove set is built up from previous selections rather than cleared at the
            // start, so emptying it here keeps each pass independent.
            _wallSegmentRemoveList.Clear();
            _wallSegmentAddList.Clear();
            _wallSegmentEditList.Clear();
        }
        
        /// <summary>
        /// A skin-specific sound id wins over the config lookup by material tag; nothing plays with
        /// no skin, or with neither an override nor a config.
        /// </summary>
        private void PlayWallPaintedSfx(WallSkin wallSkin)
        {
            if (wallSkin != null)
            {
                // If the override is set, use it instead of the config
                if (!string.IsNullOrEmpty(wallSkin.AudioSfxPaintingConfigOverride))
                {
                    _audioManager.PlaySFX(wallSkin.AudioSfxPaintingConfigOverride, null);
                }
                else if (_buildModeAudioConfig != null)
                {
                    AudioSFXConfigBase sfxConfig = _buildModeAudioConfig.GetWallPaintingSFX(wallSkin.ItemMaterialTag);
                    _audioManager.PlaySFX(sfxConfig, null);
                }
            }
        }

        /// <summary>
        /// Erases placeholder walls under the selection and places back segments erased earlier in
        /// this drag once the selection leaves them. Example: P and Q were erased, the selection
        /// shrinks to P, so Q's stored segment returns.
        /// </summary>
        private async UniTask RemovePlaceHolderWall()
        {
            // Starts from every position erased in this drag; positions still selected are struck
            // off below.
            HashSet<DataWallSegmentPosition> wallPositionsToRestore =
                new HashSet<DataWallSegmentPosition>(_wallSegmentsRemoved.Keys);
   
            List<DataWallSegmentPosition> wallSegmentsPositionsToRemove = new List<DataWallSegmentPosition>();
            if (_selectedWall != null)
            {
                foreach (DataWallSegmentPosition wallPosition in _selectedWall)
                {
                    wallPositionsToRestore.Remove(wallPosition);
                    // A position already erased in this drag has no placeholder left, so it is
                    // skipped; being struck from the restore set, it stays erased.
                    if (_mapWalls.GridPlaceholderWall.TryGetWallSegmentPosition(wallPosition, out DataWallSegment wallSegment))
                    {
                        wallSegmentsPositionsToRemove.Add(wallPosition);
                        // Storing the whole segment lets a later restore bring back its original
                        // skin.
                        _wallSegmentsRemoved[wallSegment.Position] = wallSegment;
                    }
                }
            }
            
            // Needed for sfx
            string wallSkinToPlaySfx = null;
            if (wallSegmentsPositionsToRemove.Count > 0)
            {
                DataWallSegment[] removedSegments = await _mapWalls.RemoveWallPlaceholderSegments(wallSegmentsPositionsToRemove.ToArray());
                
                // Update quantity
                foreach (DataWallSegment removedSegment in removedSegments)
                {
                    _wallSegmentsAdded.Remove(removedSegment.Position);
                    // Each erased segment gives up one unit of its skin; a session-tracked segment
                    // at that position regains one.
                    await _wallSkinCostCalculator.ChangeWallSkinQuantity(removedSegment.WallSkin, -1);
                    if (_buildModeSessionTracker.TryGetAddedWall(removedSegment.Position, out DataWallSegment previouslyAddedWall))
                    {
                        await _wallSkinCostCalculator.ChangeWallSkinQuantity(previouslyAddedWall.WallSkin, 1);
                    }
                    
                    // Sound preference: the first erased segment's entity wall skin, since that
                    // wall shows again; if none, the first restored segment's skin.
                    if (string.IsNullOrEmpty(wallSkinToPlaySfx))
                    {
                        if (_mapWalls.GridEntityWall.TryGetWallSegmentPosition(removedSegment.Position,
                                out DataWallSegment dataWallSegment))
                        {
                            wallSkinToPlaySfx = dataWallSegment.WallSkin;
                        }
                    }
                }
            }

            if (wallPositionsToRestore.Count > 0)
            {
                List<DataWallSegment> wallSegmentsToRestore = new List<DataWallSegment>();
                foreach (DataWallSegmentPosition wallPosition in wallPositionsToRestore)
                {
                    // Positions in the restore set all came from _wallSegmentsRemoved's keys and
                    // are removed only here, so the lookup succeeds.
                    DataWallSegment wallSegmentPreviouslyRemoved = _wallSegmentsRemoved[wallPosition];
                    wallSegmentsToRestore.Add(wallSegmentPreviouslyRemoved);
                    _wallSegmentsRemoved.Remove(wallPosition);
                }

                DataWallSegment[] addedSegments = await _mapWalls.AddWallPlaceholderSegments(wallSegmentsToRestore.ToArray());
                foreach (DataWallSegment addedWallSegment in addedSegments)
                {
                    _wallSegmentsAdded[addedWallSegment.Position] = addedWallSegment;
                    // The restored skin gains one and any tracked segment it covers again loses
                    // one.
                    await _wallSkinCostCalculator.ChangeWallSkinQuantity(addedWallSegment.WallSkin, 1);
                    if (_buildModeSessionTracker.TryGetAddedWall(addedWallSegment.Position, out DataWallSegment previouslyAddedWall))
                    {
                        await _wallSkinCostCalculator.ChangeWallSkinQuantity(previouslyAddedWall.WallSkin, -1);
                    }

                    if (string.IsNullOrEmpty(wallSkinToPlaySfx))
                    {
                        wallSkinToPlaySfx = addedWallSegment.WallSkin;
                    }
                }
                
            }

            // The skin is loaded by id so the sound helper can read its override or material tag.
            if (!string.IsNullOrEmpty(wallSkinToPlaySfx))
            {
                WallSkin wallSkin = await _mapWalls.LoadWallSkin(wallSkinToPlaySfx);
                PlayWallPaintedSfx(wallSkin);
            }
        }
    }
}
