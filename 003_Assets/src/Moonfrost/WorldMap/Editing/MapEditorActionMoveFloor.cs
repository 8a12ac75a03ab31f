/*
 * Moves a set of floor tiles by a grid offset in stages. StartMove records each tile's original
 * position and removes the saved tiles. PreviewNewFloorPosition shows them as preview tiles at the
 * shifted spots. ExecuteAction or CancelAction then saves them at the new or the original
 * positions. The same FloorTile objects are used across these steps, and their Position field
 * carries the moved position from preview to commit. _previewFloorTiles remembers what was added
 * as preview, so it can be removed before the next preview or the final save.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Workers;
using CALVAREN.WorldMap.Grid.Coordinates;
using System.Collections.Generic;
using System.Linq;

namespace Moonfrost.WorldMap.Editing
{
    public class MapEditorActionMoveFloor : MapEditorAction
    {
        MapFloorManager _mapFloorManager;
        GridFloorCoordinate _delta;
        bool _deltaSet;
        /// <summary>
        /// Set when the delta changes, so the preview is rebuilt only once per new offset.
        /// </summary>
        bool _updatePreview;

        /// <summary>
        /// Pairs a tile with the position it had at StartMove, since the tile's own Position is
        /// overwritten during preview.
        /// </summary>
        public class FloorMoveState
        {
            public DataFloorTile FloorTile;
            public GridFloorCoordinate OriginalPosition;

            public FloorMoveState(DataFloorTile floorTile)
            {
                FloorTile = floorTile;
                OriginalPosition = floorTile.Position;
            }
        }

        List<FloorMoveState> _floorMoveState = new List<FloorMoveState>();
        private List<GridFloorCoordinate> _previewFloorTiles = new List<GridFloorCoordinate>();

        public MapEditorActionMoveFloor(MapFloorManager mapFloorManager)
        {
            _mapFloorManager = mapFloorManager;
        }

        public void SetDelta(GridFloorCoordinate delta)
        {
            // The first call after CleanUp always takes effect, even if the delta equals the
            // previous value.
            if (!_deltaSet || _delta != delta)
            {
                _delta = delta;
                _deltaSet = true;
                _updatePreview = true;
            }
        }

        public void CleanUp()
        {
            _deltaSet = false;
            _floorMoveState.Clear();
        }

        public async UniTask StartMove(IEnumerable<DataFloorTile> floorTiles)
        {
            _floorMoveState.Clear();

            List<GridFloorCoordinate> coordinates = new List<GridFloorCoordinate>();

            foreach (var floorTile in floorTiles)
            {
                coordinates.Add(floorTile.Position);
                _floorMoveState.Add(new FloorMoveState(floorTile));
            }

            // The tiles leave the saved floor here and come back only through ExecuteAction or
            // CancelAction.
            await _mapFloorManager.RemoveFloorTilesSaved(coordinates.ToArray());
        }

        public async UniTask PreviewNewFloorPosition()
        {
            if (!_updatePreview)
            {
                return;
            }

            await ClearPreviewTiles();

            List<DataFloorTile> floorTiles = new List<DataFloorTile>(_floorMoveState.Count);
            foreach(var floorState in _floorMoveState)
            {
                // Positions are computed from the original, not from the previous preview, so
                // deltas don't accumulate: an original x of 4 with a delta x of 1 gives 5 whatever
                // deltas came before.
                var newPos = floorState.OriginalPosition + _delta;
                floorState.FloorTile.Position = newPos;
                floorTiles.Add(floorState.FloorTile);
            }

            var addedResult = _mapFloorManager.AddFloorTilesPreview(floorTiles.ToArray());

            // Store the result so we can remove them again.
            foreach (var floorTile in await addedResult)
            {
                _previewFloorTiles.Add(floorTile.Position);
            }

            _updatePreview = false;
        }

        /// <summary>
        /// Saves tiles at the positions last written by PreviewNewFloorPosition rather than
        /// recomputing them from _delta, so a preview must have run after the last SetDelta. If the
        /// move is invalid, nothing happens here.
        /// </summary>
        public async UniTask ExecuteAction()
        {
            if (IsMoveValid())
            {
                await ClearPreviewTiles();

                List<DataFloorTile> floorTiles = new List<DataFloorTile>(_floorMoveState.Count);
                foreach (var floorState in _floorMoveState)
                {
                    floorTiles.Add(floorState.FloorTile);
                }

                await _mapFloorManager.AddFloorTilesSaved(floorTiles.ToArray());
            }

        }

        public async UniTask CancelAction()
        {
            await ClearPreviewTiles();

            List<DataFloorTile> floorTiles = new List<DataFloorTile>(_floorMoveState.Count);
            foreach (var floorState in _floorMoveState)
            {
                floorState.FloorTile.Position = floorState.OriginalPosition;
                floorTiles.Add(floorState.FloorTile);
            }

            await _mapFloorManager.AddFloorTilesSaved(floorTiles.ToArray());
        }

        public bool IsMoveValid()
        {
            foreach (FloorMoveState floorState in _floorMoveState)
            {
                // If moved to new position check if the new position is valid.
                if (_mapFloorManager.TryGetFloorTile(floorState.FloorTile.Position, out FloorTileComponent currentTile)
                    && !currentTile.IsValidFloor)
                {
                    return false;
                }


            }
            return true;
        }

        private async UniTask ClearPreviewTiles()
        {
            if (_previewFloorTiles.Count > 0)
            {
                await _mapFloorManager.RemoveFloorTilesPreview(_previewFloorTiles.ToArray());
                _previewFloorTiles.Clear();
            }
        }
    }
}
