/*
 * Tracks which floor-grid cell the cursor is over and drags a rectangular selection of cells
 * across it. Each frame, UpdateSelector gets a cursor point through BuildModeSelectorHelper and
 * snaps it to a cell. It moves the floor handle onto that cell. While a selection is active, it
 * also moves the rectangle's far corner there and rebuilds the cell list. StartSelection anchors
 * the rectangle at the last hovered cell, so UpdateSelector should have found a position at least
 * once beforehand. GetSelectedFloor returns the array built by CalculateSelectedFloor, which
 * survives StopSelection until StartSelection or CleanUp sets it to null.
 */
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.CameraService;
using Moonfrost.WorldMap.Components;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeFloorGridSelector
    {
        private LayerMask _selectionMask;
        /// <summary>
        /// Last cell UpdateSelector resolved; it keeps its value when the cursor lookup fails.
        /// </summary>
        private GridFloorCoordinate _currentSelection;

        private GridFloorCoordinate _selectionStart;
        private GridFloorCoordinate _selectionEnd;

        private List<GridFloorCoordinate> _selectedFloor = new();

        private bool _selecting;

        private MapEditorSelectorOptions _options;
        private CameraInputTargeting _cameraInput;

        private BuildModeFloorHandle _floorHandle;

        /// <summary>
        /// Snapshot of _selectedFloor handed out by GetSelectedFloor; each recalculation builds a
        /// new array, so an array a caller already holds is not changed.
        /// </summary>
        private GridFloorCoordinate[] _selectedFloorArray;

        public BuildModeFloorGridSelector(CameraInputTargeting cameraInput, BuildModeFloorHandle floorHandle, MapEditorSelectorOptions options, LayerMask selectionMask)
        {
            _cameraInput = cameraInput;
            _floorHandle = floorHandle;
            _options = options;
            _selectionMask = selectionMask;
            // The handle stays hidden until the first UpdateSelector that finds a cursor position.
            HideHandle();
        }

        public void CleanUp()
        {
            _selectedFloor.Clear();
            _selectedFloorArray = null;
            // With the handle gone, UpdateFloorHandle and HideHandle return early.
            _floorHandle = null;
        }

        public void StartSelection()
        {
            if (!_selecting)
            {
                // Start and end begin on the same cell, so the first calculation yields exactly
                // one cell.
                _selectionStart = _currentSelection;
                _selectionEnd = _currentSelection;
                _selecting = true;
                _selectedFloor.Clear();
                _selectedFloorArray = null;
                CalculateSelectedFloor();
            }
        }

        public void StopSelection()
        {
            _selecting = false;
            // Only the list is emptied; _selectedFloorArray keeps the last rectangle.
            ClearSelectedFloor();
        }

        public bool UpdateSelector()
        {
            bool changed = false;
            if (!BuildModeSelectorHelper.TryGetCursorWorldPos(_cameraInput, _options, _selectionMask, out Vector3 worldPos, out Vector3 hitNormal, out RaycastHit hitInfo))
            {
                HideHandle();
                return false;
            }
            _currentSelection = MapTransforms.WorldToFloorGrid(worldPos);
            // Returns true only when a selection is active and the cursor entered a different
            // cell; hovering without selecting just moves the handle.
            if (_selecting && _currentSelection != _selectionEnd)
            {
                _selectionEnd = _currentSelection;
                CalculateSelectedFloor();
                changed = true;
            }
            UpdateFloorHandle(_currentSelection);
            return changed;
        }

        public void ClearSelectedFloor()
        {
            _selectedFloor.Clear();
        }

        private void UpdateFloorHandle(GridFloorCoordinate floorCoordinate)
        {
            if (_floorHandle == null)
                return;

            var position = MapTransforms.FloorGridToWorld(floorCoordinate);
            _floorHandle.transform.position = position;
            _floorHandle.gameObject.SetActive(true);
        }

        private void HideHandle()
        {
            if (_floorHandle == null)
                return;

            _floorHandle.gameObject.SetActive(false);
        }

        public GridFloorCoordinate[] GetSelectedFloor()
        {
            return _selectedFloorArray;
        }

        private void CalculateSelectedFloor()
        {
            _selectedFloor.Clear();

            // The layer comes from the start cell alone, and the end cell's y is ignored, so the
            // rectangle stays on one layer.
            int y = _selectionStart.y;
            int xMin = Mathf.Min(_selectionStart.x, _selectionEnd.x);
            int xMax = Mathf.Max(_selectionStart.x, _selectionEnd.x);
            int zMin = Mathf.Min(_selectionStart.z, _selectionEnd.z);
            int zMax = Mathf.Max(_selectionStart.z, _selectionEnd.z);

            // Both bounds are inclusive, with x outer and z inner: start (2,0,5) and end (0,0,6)
            // give x 0..2 and z 5..6, six cells ordered (0,0,5), (0,0,6), (1,0,5) and so on.
            for (int x = xMin; x <= xMax; x++)
            {
                for (int z = zMin; z <= zMax; z++)
                {
                    GridFloorCoordinate coordinate = new GridFloorCoordinate(x, y, z);
                    _selectedFloor.Add(coordinate);
                }
            }

            _selectedFloorArray = _selectedFloor.ToArray();
        }
    }
}
