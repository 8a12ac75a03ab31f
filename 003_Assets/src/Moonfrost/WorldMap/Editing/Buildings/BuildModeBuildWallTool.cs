/*
 * Drives wall placement in build mode. While a drag is open, it polls the grid selector every
 * frame. If the first selection lies entirely on placeholder walls, the drag takes those
 * placeholders off the map; otherwise it shows preview segments for the selection. When the drag
 * ends, previews become placeholder segments unless a wall item under them reports itself invalid,
 * and removals are committed by dropping them from the added set. Three position-keyed
 * dictionaries track committed placeholders, live previews and placeholders removed in the current
 * drag, and WallSegmentsAddedCount combines them. SetWallSkin has to be called before an Add drag,
 * because previews and placeholders are built from the skin's Id.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.AudioSystem;
using Moonfrost.Items;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Workers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing.Buildings
{
    public class BuildModeBuildWallTool
    {
        enum Mode { Add, Remove }
        
        /// <summary>
        /// Counts placeholders as if the current drag ended now: committed ones plus live previews
        /// minus ones removed in this drag. Example: 5 committed with 2 lifted in an open Remove
        /// drag gives 3. When the drag ends with those 2 still selected, they leave the committed
        /// set and the removed set empties, so the count stays 3.
        /// </summary>
        public int WallSegmentsAddedCount => _wallSegmentsAdded.Count + _wallsPreviewed.Count - _wallSegmentsRemoved.Count;

        /// <summary>
        /// Previews for the current Add drag, keyed by position. It holds only the segments the
        /// wall manager actually returned.
        /// </summary>
        private Dictionary<DataWallSegmentPosition, DataWallSegment> _wallsPreviewed = new Dictionary<DataWallSegmentPosition, DataWallSegment>();
        /// <summary>
        /// Placeholder segments committed by finished Add drags, minus those taken out by finished
        /// Remove drags.
        /// </summary>
        private Dictionary<DataWallSegmentPosition, DataWallSegment> _wallSegmentsAdded = new Dictionary<DataWallSegmentPosition, DataWallSegment>();
        /// <summary>
        /// Placeholders lifted off the map during the current Remove drag. Their full segment data
        /// is kept so they can be put back if the selection moves away from them.
        /// </summary>
        private Dictionary<DataWallSegmentPosition, DataWallSegment> _wallSegmentsRemoved = new Dictionary<DataWallSegmentPosition, DataWallSegment>();

        private BuildModeWallGridSelector _wallGridSelector;
        private MapWallManager _mapWalls;
        /// <summary>
        /// True while AddPlaceholderWalls runs; StartSelection and FinishSelection return early
        /// while it is set.
        /// </summary>
        private bool _executing;
        private bool _selecting;
        /// <summary>
        /// Generation counter bumped by CleanUp. A SelectionTask that finds a different value at
        /// its end adds no placeholders.
        /// </summary>
        private int _selectionId;
        /// <summary>
        /// Last selection array seen from the selector. It is compared by reference, so a change is
        /// noticed only when the selector returns a different array instance.
        /// </summary>
        private DataWallSegmentPosition[] _selectedWall;
        private Mode _toolMode = Mode.Add;
        private WallSkin _wallSkin;
        private AudioManager _audioManager;
        private BuildModeAudioConfig _buildModeAudioConfig;
        private BuildModeWallSkinCostCalculator _skinCostCalculator;

        public BuildModeBuildWallTool(
            MapWallManager mapWallManager,
            BuildModeWallGridSelector wallGridSelector,
            AudioManager audioManager,
            BuildModeAudioConfig buildModeAudioConfig,
            BuildModeWallSkinCostCalculator wallSkinCostCalculator
            )
        {
            _mapWalls = mapWallManager;
            _wallGridSelector = wallGridSelector;
            _audioManager = audioManager;
            _buildModeAudioConfig = buildModeAudioConfig;
            _skinCostCalculator = wallSkinCostCalculator;
        }

        /// <summary>
        /// Ends any open drag and resets the tool. Clearing _selecting stops the polling loop, and
        /// bumping _selectionId stops that task from committing placeholders. Removed segments are
        /// forgotten, not restored. Preview and placeholder clearing run without being awaited, so
        /// they may still be in progress when this returns.
        /// </summary>
        public void CleanUp()
        {
            _executing = false;
            _selecting = false;
            _selectionId++;
            _wallSegmentsRemoved.Clear();
            ClearPreviewWalls().Forget();
            ClearPlaceholderWalls().Forget();
        }

        public void SetWallSkin(WallSkin wallSkin)
        {
            _wallSkin = wallSkin;
        }

        /// <summary>
        /// Empties both the committed and the preview bookkeeping before awaiting the map's clear,
        /// so WallSegmentsAddedCount reads zero at once.
        /// </summary>
        public async UniTask ClearPlaceholderWalls()
        {
            _wallSegmentsAdded.Clear();
            _wallsPreviewed.Clear();
            await _mapWalls.ClearWallPlaceholderSegments();
        }

        /// <summary>
        /// Opens a drag and starts SelectionTask without awaiting it. A call while a drag is open
        /// or a commit is running does nothing.
        /// </summary>
        public void StartSelection()
        {
            if (_executing || _selecting)
            {
                return;
            }
            _selecting = true;
            SelectionTask().Forget();
        }

        /// <summary>
        /// Only clears the flag. SelectionTask sees it on its next frame and does the commit
        /// itself, so nothing is applied yet when this returns.
        /// </summary>
        public void FinishSelection()
        {
            if (_executing || !_selecting)
            {
                return;
            }
            _selecting = false;
        }

        private async UniTaskVoid SelectionTask()
        {
            // Captured before any await, so a CleanUp during the drag turns the final commit into
            // a no-op.
            int selectionId = _selectionId;
            _selectedWall = null;
            _wallGridSelector.StartSelection();
            while (_selecting)
            {
                var sel = _wallGridSelector.GetSelectedWallSegments();
                if (sel != _selectedWall)
                {
                    // The mode is fixed by the first selection of the drag, or the first one after
                    // the selection returned to null, and holds while the selection changes.
                    if (_selectedWall == null) { SetToolMode(sel); }
                    _selectedWall = sel;
                    switch (_toolMode)
                    {
                        case Mode.Add: await ShowPreviewWall(); break;
                        case Mode.Remove: await RemovePlaceHolderWall(); break;
                    }
                }
                await UniTask.Yield();
            }
            // Re-read rather than taken from _selectedWall, since the selection may have changed
            // after the last poll.
            var wallSegmentPositions = _wallGridSelector.GetSelectedWallSegments();
            _wallGridSelector.StopSelection();
            if (_toolMode == Mode.Add)
            {
                // Validity is read before the previews are cleared, because IsValidWall walks
                // _wallsPreviewed.
                bool isWallValid = IsValidWall();
                await ClearPreviewWalls();
                if (isWallValid && selectionId == _selectionId)
                {
                    await AddPlaceholderWalls(wallSegmentPositions);
                }
            }
            else
            {
                // Commits a removal: the positions leave the committed set, and the removed set is
                // emptied so no later drag restores them.
                if (wallSegmentPositions != null)
                {
                    foreach (var wallSegmentPosition in wallSegmentPositions)
                    {
                        _wallSegmentsAdded.Remove(wallSegmentPosition);
                    }
                }
                _wallSegmentsRemoved.Clear();
            }
        }

        /// <summary>
        /// Fails when any wall item found at a preview position reports IsValidWall false.
        /// Positions with no item, and an empty preview set, pass.
        /// </summary>
        private bool IsValidWall()
        {
            foreach (var wallSegmentPreview in _wallsPreviewed.Values)
            {
                bool wallExists = _mapWalls.TryGetWallItem(
                    wallSegmentPreview.Position,
                    out WallItem[] wallItemsOnTile);
                if (wallExists)
                {
                    foreach (var wallItemOnTile in wallItemsOnTile)
                    {
                        if (!wallItemOnTile.IsValidWall)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Chooses Remove only when every selected position already holds a placeholder segment,
        /// and Add otherwise. Example: three positions of which two are placeholders give Add; an
        /// empty array leaves the flag true and gives Remove.
        /// </summary>
        private void SetToolMode(DataWallSegmentPosition[] selectedWall)
        {
            bool hasPlaceholderWall = true;
            foreach (var placeholderWall in selectedWall)
            {
                bool isPlaceholderWall = _mapWalls.GridPlaceholderWall.TryGetWallSegmentPosition(
                        placeholderWall,
                        out DataWallSegment placeholderSegment);
                if (!isPlaceholderWall)
                {
                    hasPlaceholderWall = false;
                    break;
                }
            }
            _toolMode = hasPlaceholderWall ? Mode.Remove : Mode.Add;
        }

        private async UniTask ClearPreviewWalls()
        {
            await _mapWalls.RemoveWallPreviewSegments(_wallsPreviewed.Keys.ToArray());
            _wallsPreviewed.Clear();
        }

        /// <summary>
        /// Turns the final selection into placeholders in the current skin, skipping positions
        /// where TryGetWallItem reports an item. Only segments the manager returns are recorded and
        /// charged, so the skin quantity grows by addedCells.Length rather than by the selection
        /// size.
        /// </summary>
        private async UniTask AddPlaceholderWalls(DataWallSegmentPosition[] wallSegmentPositions)
        {
            if (wallSegmentPositions == null) { return; }

            _executing = true;

            List<DataWallSegment> cellsToAdd = new List<DataWallSegment>();
            foreach (var wallSegmentPosition in wallSegmentPositions)
            {
                bool wallExists = _mapWalls.TryGetWallItem(
                    wallSegmentPosition,
                    out WallItem[] wallItemsOnTile);

                if (!wallExists)
                {
                    cellsToAdd.Add(new DataWallSegment(
                        wallSegmentPosition, 
                        string.Empty,
                        _wallSkin.Id
                        ));
                }
            }

            var addedCells = await _mapWalls.AddWallPlaceholderSegments(cellsToAdd.ToArray());

            foreach (var addedCell in addedCells)
            {
                _wallSegmentsAdded[addedCell.Position] = addedCell;
            }

            _skinCostCalculator.ChangeWallSkinQuantity(_wallSkin, addedCells.Length);

            PlayWallPlacedSfx();

            _executing = false;
        }

        /// <summary>
        /// Plays the skin's own placement sound when it names one; otherwise it plays the config's
        /// sound for the skin's material tag. Nothing plays with no skin, or with no override and
        /// no config.
        /// </summary>
        private void PlayWallPlacedSfx()
        {
            if (_wallSkin != null)
            {
                if(!string.IsNullOrEmpty(_wallSkin.AudioSfxPlacementConfigOverride))
                {
                    _audioManager.PlaySFX(_wallSkin.AudioSfxPlacementConfigOverride);
                }
                else
                {
                    if (_buildModeAudioConfig != null)
                    {
                        var sfx = _buildModeAudioConfig.GetWallPlacedSFX(_wallSkin.ItemMaterialTag);
                        _audioManager.PlaySFX(sfx);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes removals against the current selection each time it changes. Positions
        /// removed earlier in the drag start as restore candidates, and any still selected are
        /// dropped from that set. Selected placeholders are then lifted off and remembered, and the
        /// remaining candidates are added back. Example: removed {A,B} and a new selection {B,C}
        /// with C a placeholder lifts C, restores A and leaves B out. Each removed or restored
        /// segment moves its own skin's quantity by one.
        /// </summary>
        private async UniTask RemovePlaceHolderWall()
        {
            HashSet<DataWallSegmentPosition> wallPositionsToRestore = new HashSet<DataWallSegmentPosition>(_wallSegmentsRemoved.Keys);

            List<DataWallSegmentPosition> toRemove = new List<DataWallSegmentPosition>();
            if (_selectedWall != null)
            {
                foreach (var cell in _selectedWall)
                {
                    wallPositionsToRestore.Remove(cell);

                    var tryGetPlaceholder = _mapWalls.GridPlaceholderWall.
                        TryGetWallSegmentPosition(cell, out DataWallSegment placeholderSegment);
                    if (tryGetPlaceholder)
                    {
                        toRemove.Add(cell);
                        // Keyed by the segment's own position so the restore loop can find it.
                        _wallSegmentsRemoved[placeholderSegment.Position] = placeholderSegment;
                    }
                }
            }

            if(toRemove.Count > 0)
            {
                var removedSegments = await _mapWalls.RemoveWallPlaceholderSegments(toRemove.ToArray());

                foreach (var removedSegment in removedSegments)
                {
                    await _skinCostCalculator.ChangeWallSkinQuantity(removedSegment.WallSkin, -1);
                }
            }

            if (wallPositionsToRestore.Count > 0)
            {
                List<DataWallSegment> segmentsToRestore = new List<DataWallSegment>();
                foreach (var position in wallPositionsToRestore)
                {
                    var wallSegment = _wallSegmentsRemoved[position];
                    segmentsToRestore.Add(wallSegment);
                    // Leaving the removed set here keeps WallSegmentsAddedCount in step once the
                    // segment is back.
                    _wallSegmentsRemoved.Remove(position);
                }

                var restoredSegments = await _mapWalls.AddWallPlaceholderSegments(segmentsToRestore.ToArray());

                foreach (var restoredSegment in restoredSegments)
                {
                    await _skinCostCalculator.ChangeWallSkinQuantity(restoredSegment.WallSkin, 1);
                }
            }
        }

        /// <summary>
        /// Compares the previews with the current selection. Newly selected positions get a preview
        /// in the current skin, and previews no longer selected are removed. Example: previews
        /// {A,B} and selection {B,C} add C, remove A and leave B untouched.
        /// </summary>
        private async UniTask ShowPreviewWall()
        {
            HashSet<DataWallSegmentPosition> oldWallSegments = new HashSet<DataWallSegmentPosition>(_wallsPreviewed.Keys);

            List<DataWallSegment> cellsToAdd = new List<DataWallSegment>();
            if (_selectedWall != null)
            {
                foreach (var wallSegmentPosition in _selectedWall)
                {
                    oldWallSegments.Remove(wallSegmentPosition);

                    if (!_wallsPreviewed.ContainsKey(wallSegmentPosition))
                    {
                        cellsToAdd.Add(new DataWallSegment(
                            wallSegmentPosition, 
                            string.Empty,
                            _wallSkin.Id
                            ));
                    }
                }
            }

            if (cellsToAdd.Count > 0)
            {
                var addedCells = await _mapWalls.AddWallPreviewSegments(cellsToAdd.ToArray());

                foreach (var addedCell in addedCells)
                {
                    _wallsPreviewed[addedCell.Position] = addedCell;
                }
            }
            
            if (oldWallSegments.Count > 0)
            {
                foreach (var cell in oldWallSegments)
                {
                    // The dictionary is updated before the awaited map call, so the count already
                    // excludes these previews while their removal runs.
                    _wallsPreviewed.Remove(cell);
                }
                await _mapWalls.RemoveWallPreviewSegments(oldWallSegments.ToArray());
            }
        }
    }
}
