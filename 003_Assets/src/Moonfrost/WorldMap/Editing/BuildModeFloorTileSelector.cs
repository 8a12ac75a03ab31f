/*
 * Drags a rectangular selection of floor cells whose corners are floor tiles under the cursor.
 * UpdateSelector gets a cursor hit through BuildModeSelectorHelper and takes the
 * FloorTileComponent above the hit collider as the hovered tile. While selecting, it moves the
 * rectangle's far corner to that tile's grid position and rebuilds the list. Only the corners come
 * from tiles, so the rectangle can include cells that have no tile. GetSelectedFloor returns the
 * last built array, and StopSelection leaves that array in place.
 */
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.CameraService;
using Moonfrost.WorldMap.Components;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeFloorTileSelector
    {
        private LayerMask _selectionMask;
        private FloorTileComponent _currentSelection;
        private GridFloorCoordinate _selectionStart;
        private GridFloorCoordinate _selectionEnd;

        private List<GridFloorCoordinate> _selectedFloor = new();

        private bool _selecting;

        /// <summary>
        /// Lets callers check whether a drag is in progress, since StartSelection ignores repeat
        /// calls.
        /// </summary>
        public bool Selecting => _selecting;

        private MapEditorSelectorOptions _options;
        private CameraInputTargeting _cameraInput;

        private GridFloorCoordinate[] _selectedFloorArray;

        public BuildModeFloorTileSelector(CameraInputTargeting cameraInput, MapEditorSelectorOptions options, LayerMask selectionMask)
        {
            _cameraInput = cameraInput;
            _options = options;
            _selectionMask = selectionMask;
        }

        public void CleanUp()
        {
            _selectedFloor.Clear();
            _selectedFloorArray = null;
        }

        public void StartSelection()
        {
            // With no tile hovered there is no anchor, so the drag does not start and Selecting
            // stays false.
            if (_currentSelection == null)
                return;

            if (!_selecting)
            {
                _selectionStart = _currentSelection.Data.Position;
                _selectionEnd = _currentSelection.Data.Position;
                _selecting = true;
                _selectedFloor.Clear();
                _selectedFloorArray = null;
                CalculateSelectedFloor();
            }
        }

        public void StopSelection()
        {
            _selecting = false;
            ClearSelectedFloor();
        }

        public bool UpdateSelector()
        {
            // Stays null when the lookup fails or hits nothing with a collider, which clears the
            // hovered tile.
            FloorTileComponent newItem = null;
            if (BuildModeSelectorHelper.TryGetCursorWorldPos(_cameraInput, _options, _selectionMask, out Vector3 worldPos, out Vector3 hitNormal, out RaycastHit hitInfo))
            {
                if (hitInfo.collider != null)
                {
                    // Searches the collider's object and its ancestors, so a hit on any child
                    // collider of a tile counts.
                    newItem = hitInfo.collider.GetComponentInParent<FloorTileComponent>();
                }
            }

            SetNewSelection(newItem);
            bool changed = false;
            // When the cursor leaves every tile, the rectangle keeps its last end corner.
            if (_selecting && _currentSelection != null && _currentSelection.Data.Position != _selectionEnd)
            {
                _selectionEnd = _currentSelection.Data.Position;
                CalculateSelectedFloor();
                changed = true;
            }
            return changed;
        }

        public void ClearSelectedFloor()
        {
            _selectedFloor.Clear();
        }

        private void SetNewSelection(FloorTileComponent floorTile)
        {
            _currentSelection = floorTile;
        }

        public GridFloorCoordinate[] GetSelectedFloor()
        {
            return _selectedFloorArray;
        }

        private void CalculateSelectedFloor()
        {
            _selectedFloor.Clear();

            // Same inclusive min/max rectangle as BuildModeFloorGridSelector: tiles at x=4,z=1 and
            // x=3,z=3 give x 3..4 and z 1..3, six cells, all on the start tile's layer.
            int y = _selectionStart.y;
            int xMin = Mathf.Min(_selectionStart.x, _selectionEnd.x);
            int xMax = Mathf.Max(_selectionStart.x, _selectionEnd.x);
            int zMin = Mathf.Min(_selectionStart.z, _selectionEnd.z);
            int zMax = Mathf.Max(_selectionStart.z, _selectionEnd.z);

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
