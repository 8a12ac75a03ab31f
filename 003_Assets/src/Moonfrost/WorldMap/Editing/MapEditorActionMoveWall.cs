/*
 * Moves a group of wall segments by a grid offset in the map editor. StartMove records each
 * segment with its starting position and removes the segments' entities from the map. SetDelta and
 * PreviewNewWallPosition then show the segments as previews at that start plus the offset.
 * ExecuteAction re-adds them as entities at the previewed place if no invalid wall item is there,
 * while CancelAction returns them to where they started.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.Items;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Workers;
using CALVAREN.WorldMap.Grid;

namespace Moonfrost.WorldMap.Editing
{
    public class MapEditorActionMoveWall : MapEditorAction
    {
        /// <summary>
        /// Pairs a segment with the position it had when the move began, so each preview offset is
        /// taken from that start and a cancel can restore it.
        /// </summary>
        public class WallMoveState
        {
            public DataWallSegment WallSegment;
            public DataWallSegmentPosition OriginalPosition;
            public WallMoveState(DataWallSegment wallSegment)
            {
                WallSegment = wallSegment;
                OriginalPosition = wallSegment.Position;
            }
        }

        private MapWallManager _mapWallManager;

        private GridWallCoordinate _delta;
        /// <summary>
        /// Lets the first SetDelta call request a preview even when the delta equals the default
        /// value.
        /// </summary>
        private bool _deltaSet;
        /// <summary>
        /// Set when the delta changes; PreviewNewWallPosition does nothing until it is set.
        /// </summary>
        private bool _updatePreview;
        private List<WallMoveState> _wallMoveState = new List<WallMoveState>();
        /// <summary>
        /// Positions of the previews now on the map, as returned by the manager, so exactly those
        /// can be removed.
        /// </summary>
        private List<DataWallSegmentPosition> _previewWallSegments = new List<DataWallSegmentPosition>();

        public MapEditorActionMoveWall(MapWallManager mapWallManager)
        {
            _mapWallManager = mapWallManager;
        }

        public void SetDelta(GridWallCoordinate delta)
        {
            if (!_deltaSet || _delta != delta)
            {
                _delta = delta;
                _deltaSet = true;
                _updatePreview = true;
            }
        }

        /// <summary>
        /// Forgets the delta, so the next SetDelta always requests a preview, and drops the
        /// recorded segments.
        /// </summary>
        public void CleanUp()
        {
            _deltaSet = false;
            _wallMoveState.Clear();
        }
        
        /// <summary>
        /// Replaces any earlier recorded move with the given segments before their entities are
        /// taken off the map.
        /// </summary>
        public async UniTask StartMove(IEnumerable<DataWallSegment> wallItems)
        {
            _wallMoveState.Clear();
            List<DataWallSegmentPosition> oldWallPositions = new List<DataWallSegmentPosition>();
            foreach (var wallItem in wallItems)
            {
                oldWallPositions.Add(wallItem.Position);
                _wallMoveState.Add(new WallMoveState(wallItem));
            }
            // Change edit wall to preview by removing the Entity
            await _mapWallManager.RemoveWallEntitySegments(oldWallPositions.ToArray());
        }

        /// <summary>
        /// Rebuilds the whole preview in one pass. Old previews are removed, then each segment is
        /// set to its starting position offset by _delta. Because the offset is always applied to
        /// the start, successive deltas do not add up.
        /// </summary>
        public async UniTask PreviewNewWallPosition()
        {
            if (!_updatePreview)
            {
                return;
            }

            await ClearPreviewSegments();

            // Change Wall segments position to new delta and request wall manager to preview.
            List<DataWallSegment> wallSegmentsToPreview = new List<DataWallSegment>(_wallMoveState.Count);
            foreach (var wallMoveState in _wallMoveState)
            {
                DataWallSegmentPosition newPosition = wallMoveState.OriginalPosition.AddToAllCorners(_delta);
                wallMoveState.WallSegment.Position = newPosition;
                wallSegmentsToPreview.Add(wallMoveState.WallSegment);
            }
            DataWallSegment[] previewSegments = await _mapWallManager.AddWallPreviewSegments(wallSegmentsToPreview.ToArray());
            foreach (var previewSegment in previewSegments)
            {
                _previewWallSegments.Add(previewSegment.Position);
            }

            _updatePreview = false;
        }
        
        /// <summary>
        /// Places the segments at the positions from the last preview. If the move is blocked, it
        /// returns with the previews still shown and the segments still without entities, leaving
        /// CancelAction or another try to the caller.
        /// </summary>
        public async UniTask ExecuteAction()
        {
            // See if the position would overlap with walls. If so we return.
            if (!IsMoveValid())
            {
                return;
            }
            // Remove preview
            await ClearPreviewSegments();
            // Add Edit entities from DataWallSegment
            List<DataWallSegment> wallSegmentsToAdd = new List<DataWallSegment>(_wallMoveState.Count);
            foreach (var wallMoveState in _wallMoveState)
            {
                wallSegmentsToAdd.Add(wallMoveState.WallSegment);
            }
            await _mapWallManager.AddWallEntitySegments(wallSegmentsToAdd.ToArray());
        }

        /// <summary>
        /// Works whether or not a preview was shown, as clearing is skipped when no preview
        /// positions are tracked.
        /// </summary>
        public async UniTask CancelAction()
        {
            await ClearPreviewSegments();

            // Reset all segments to their original position
            List<DataWallSegment> wallSegmentsToCancel = new List<DataWallSegment>(_wallMoveState.Count);
            foreach (var wallMoveState in _wallMoveState)
            {
                wallMoveState.WallSegment.Position = wallMoveState.OriginalPosition;
                wallSegmentsToCancel.Add(wallMoveState.WallSegment);
            }
            // Reset back to edit.
            await _mapWallManager.AddWallEntitySegments(wallSegmentsToCancel.ToArray());
        }

        /// <summary>
        /// Checks each segment's current, already offset position; any wall item there with
        /// IsValidWall false blocks the move. An empty move is valid.
        /// </summary>
        public bool IsMoveValid()
        {
            foreach (var wallMoveState in _wallMoveState)
            {
                bool wallExists = _mapWallManager.TryGetWallItem(
                    wallMoveState.WallSegment.Position,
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
        
        private async UniTask ClearPreviewSegments()
        {
            if (_previewWallSegments.Count > 0)
            {
                await _mapWallManager.RemoveWallPreviewSegments(_previewWallSegments.ToArray());
                _previewWallSegments.Clear();
            }
        }
    }
}
