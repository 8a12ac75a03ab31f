/*
 * Tracks where the cursor falls on the wall grid and, between StartSelection and StopSelection,
 * records the drag's start and end coordinates. UpdateSelector must be polled to keep the current
 * coordinate fresh; when the cursor helper reports no valid position, it leaves every value as it
 * was. StartSelection copies the last polled coordinate into both ends, and later polls move only
 * the end.
 */
using System.Collections.Generic;
using MFAttributes;
using CALVAREN.WorldMap.Grid;
using Moonfrost.CameraService;
using Moonfrost.Items;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Workers;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeWallTileHorizontalSelector
    {
        private LayerMask _selectionMask;

        private GridWallCoordinate _currentSelection;
        private GridWallCoordinate _selectionStart;
        private GridWallCoordinate _selectionEnd;

        private bool _selecting;
        private List<DataWallSegmentPosition> _selectedWall = new List<DataWallSegmentPosition>();

        private MapEditorSelectorOptions _options;
        private CameraInputTargeting _cameraInput;

        private DataWallSegmentPosition[] _selectedWallArray;

        public BuildModeWallTileHorizontalSelector(CameraInputTargeting cameraInput, MapEditorSelectorOptions options, LayerMask selectionMask)
        {
            _cameraInput = cameraInput;
            _options = options;
            _selectionMask = selectionMask;
        }

        public void CleanUp()
        {
            _selectedWall.Clear();
            _selectedWallArray = null;
        }

        public void StartSelection()
        {
            // A second StartSelection while already selecting is ignored, keeping the original
            // start coordinate.
            if (!_selecting)
            {
                _selectionStart = _currentSelection;
                _selectionEnd = _currentSelection;
                _selecting = true;
                _selectedWall.Clear();
                _selectedWallArray = null;
            }
        }

        public void StopSelection()
        {
            _selecting = false;
            ClearSelectedWall();
        }

        public void UpdateSelector()
        {
            bool valid = BuildModeSelectorHelper.TryGetCursorWorldPos(_cameraInput,
                _options, _selectionMask, out Vector3 wallPlanePos,
                out Vector3 cursorPos, out var hit);

            if (!valid)
                return;

            _currentSelection = MapTransforms.WorldToWallGrid(wallPlanePos);

            // The end moves only during a drag; outside one, only the current coordinate changes.
            if (_selecting && _currentSelection != _selectionEnd)
            {
                _selectionEnd = _currentSelection;
            }
        }

        private void ClearSelectedWall()
        {
            _selectedWall.Clear();
            _selectedWallArray = null;
        }

        public DataWallSegmentPosition[] GetSelectedWallSegments()
        {
            return _selectedWallArray;
        }
    }
}
