/*
 * Selects a rectangle of existing wall segments by dragging across WallItem objects hit by the
 * cursor ray. UpdateSelector tracks the hovered WallItem. Once StartSelection has captured a start
 * segment and facing, it recomputes the rectangle each time the hovered segment changes, and it
 * returns true only on those updates so callers know to refresh. The facing captured at the start
 * decides whether the rectangle runs along x or z, and both ends are included.
 * GetSelectedWallSegments returns the cached array, which is null before the first drag and after
 * StopSelection or CleanUp.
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
    public class BuildModeWallTileSelector
    {
        public bool Selecting => _selecting;

        private LayerMask _selectionMask;

        /// <summary>
        /// Last WallItem under the cursor; it is kept when a later frame hits nothing, and
        /// StartSelection requires it.
        /// </summary>
        private WallItem _currentSelection;

        [HideInInspector]
        [SerializeField]
        private WallFacing _selectedFacing;
        private DataWallSegmentPosition _selectionStart;
        private DataWallSegmentPosition _selectionEnd;

        private bool _selecting;
        private bool _showOutline;
        private List<DataWallSegmentPosition> _selectedWall = new List<DataWallSegmentPosition>();

        private MapEditorSelectorOptions _options;
        private CameraInputTargeting _cameraInput;
        private MapWallManager _mapWallManager;

        private DataWallSegmentPosition[] _selectedWallArray;

        public BuildModeWallTileSelector(CameraInputTargeting cameraInput, MapEditorSelectorOptions options, LayerMask selectionMask,
            MapWallManager mapWallManager, bool showOutline)
        {
            _cameraInput = cameraInput;
            _options = options;
            _selectionMask = selectionMask;
            _mapWallManager = mapWallManager;
            _showOutline = showOutline;
        }

        public void CleanUp()
        {
            _selectedWall.Clear();
            _selectedWallArray = null;
        }

        public void StartSelection()
        {
            if (!_selecting)
            {
                if (_currentSelection == null)
                    return;
                
                // Facing is captured once, so the drag direction cannot change mid-drag even if
                // the cursor crosses a wall with another facing.
                _selectedFacing = _currentSelection.Facing;
                _selectionStart = _currentSelection.WallPosition;
                _selectionEnd = _currentSelection.WallPosition;
                _selecting = true;
                _selectedWall.Clear();
                _selectedWallArray = null;
                // Computed straight away, so a click without movement already selects the single
                // starting segment.
                CalculateSelectedWall();
            }
        }

        public void StopSelection()
        {
            _selecting = false;
            ClearSelectedWall();
        }

        public bool UpdateSelector()
        {
            bool valid = BuildModeSelectorHelper.TryGetCursorWorldPos(_cameraInput,
                _options, _selectionMask, out Vector3 wallPlanePos,
                out Vector3 cursorPos, out var hit);

            if (!valid)
                return false;

            // Hits without a collider, or on objects with no WallItem among their parents, leave
            // the current selection as it was and report no change.
            if (hit.collider == null)
                return false;
            var wallItem = hit.collider.GetComponentInParent<WallItem>();
            
            if(wallItem == null)
                return false;
            
            SetNewSelection(wallItem);

            if (_selecting && _currentSelection.WallPosition != _selectionEnd)
            {
                _selectionEnd = _currentSelection.WallPosition;
                CalculateSelectedWall();
                return true;
            }
            
            return false;
        }


        private void SetNewSelection(WallItem wallItem)
        {
            _currentSelection = wallItem;
        }

        private void SetWallSelectedState(DataWallSegmentPosition wallSegmentPosition, bool state)
        {
            if (_mapWallManager.TryGetWallItem(wallSegmentPosition, out WallItem[] wallItems))
            {
                foreach (var wallItem in wallItems)
                {
                    wallItem.SetSelected(state, false, false);
                }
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

        private void CalculateSelectedWall()
        {
            _selectedWall.Clear();

            int x0 = _selectionStart.BottomLeftCoordinate.x;
            int x1 = _selectionStart.BottomLeftCoordinate.x;
            // Rows always span the lowest to the highest y of both ends, whatever the facing.
            int y0 = Mathf.Min(_selectionStart.BottomLeftCoordinate.y, _selectionEnd.BottomLeftCoordinate.y);
            int y1 = Mathf.Max(_selectionStart.BottomLeftCoordinate.y, _selectionEnd.BottomLeftCoordinate.y);
            int z0 = _selectionStart.BottomLeftCoordinate.z;
            int z1 = _selectionStart.BottomLeftCoordinate.z;

            // Right-facing walls run along x with z fixed at the start; any other facing runs
            // along z with x fixed. Unlike BuildModeWallGridSelector, both ends are inclusive.
            // Example: start (3,0,4), end (5,2,4) and facing Right give x 3..5 and y 0..2, nine
            // segments from (x,y,4) to (x+1,y+1,4).
            if (_selectedFacing == WallFacing.Right)
            {
                x0 = Mathf.Min(_selectionStart.BottomLeftCoordinate.x, _selectionEnd.BottomLeftCoordinate.x);
                x1 = Mathf.Max(_selectionStart.BottomLeftCoordinate.x, _selectionEnd.BottomLeftCoordinate.x);
            }
            else
            {
                z0 = Mathf.Min(_selectionStart.BottomLeftCoordinate.z, _selectionEnd.BottomLeftCoordinate.z);
                z1 = Mathf.Max(_selectionStart.BottomLeftCoordinate.z, _selectionEnd.BottomLeftCoordinate.z);
            }

            for (int x = x0; x <= x1; x++)
            {
                for (int y = y0; y <= y1; y++)
                {
                    for (int z = z0; z <= z1; z++)
                    {
                        int xTop = x + 1;
                        int zTop = z + 1;
                        int yTop = y + 1;

                        if (_selectedFacing == WallFacing.Right)
                        {
                            zTop = z1;
                        }
                        else
                        {
                            xTop = x1;
                        }

                        DataWallSegmentPosition wallSegmentPosition = new DataWallSegmentPosition()
                        {
                            BottomLeftCoordinate = new GridWallCoordinate(x, y, z),
                            TopRightCoordinate = new GridWallCoordinate(xTop, yTop, zTop)
                        };
                        _selectedWall.Add(wallSegmentPosition);
                    }
                }
            }

            _selectedWallArray = _selectedWall.ToArray();
        }
    }
}
