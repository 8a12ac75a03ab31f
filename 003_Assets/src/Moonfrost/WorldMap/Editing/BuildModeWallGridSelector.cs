/*
 * Turns cursor movement over the wall plane into a straight run of wall segments on the grid and
 * moves a BuildModeWallHandle to follow the cursor. UpdateSelector is meant to be polled: it
 * converts the cursor hit to a wall-grid coordinate and, between StartSelection and StopSelection,
 * rebuilds the segment list whenever the end coordinate changes. The run follows whichever
 * horizontal axis the drag has moved further along, and it rises _height segments from the start
 * coordinate. GetSelectedWallSegments returns null until a drag computes something, and again
 * after StopSelection or CleanUp.
 */
using System.Collections.Generic;
using MFAttributes;
using CALVAREN.WorldMap.Grid;
using Moonfrost.CameraService;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeWallGridSelector
    {
        public int Height => _height; 

        private LayerMask _selectionMask;

        private GridWallCoordinate _currentSelection;
        private GridWallCoordinate _selectionStart;
        private GridWallCoordinate _selectionEnd;

        /// <summary>
        /// Number of segment rows stacked above the start coordinate; the constructor sets it from
        /// BuildWallsConfig.DefaultSelectorHeight, and SetHeight changes it later.
        /// </summary>
        [SerializeField]
        private int _height = 1;

        private bool _selecting;
        private List<DataWallSegmentPosition> _selectedWall = new List<DataWallSegmentPosition>();

        private MapEditorSelectorOptions _options;
        private CameraInputTargeting _cameraInput;

        private BuildModeWallHandle _wallHandle;

        private DataWallSegmentPosition[] _selectedWallArray;

        public BuildModeWallGridSelector(CameraInputTargeting cameraInput, BuildModeWallHandle wallHandle,
            MapEditorSelectorOptions options, BuildWallsConfig buildWallsConfig, LayerMask selectionMask)
        {
            _cameraInput = cameraInput;
            _options = options;
            _selectionMask = selectionMask;
            _height = buildWallsConfig.DefaultSelectorHeight;
            _wallHandle = wallHandle;
            _wallHandle.SetWallHeight(_height);
        }

        public void CleanUp()
        {
            _selectedWall.Clear();
            _selectedWallArray = null;
            // With the handle dropped, later UpdateSelector, HideHandle and SetHeight calls skip
            // it.
            _wallHandle = null;
        }

        public void StartSelection()
        {
            if (!_selecting)
            {
                // The drag begins at the coordinate stored by the last UpdateSelector, so
                // UpdateSelector should have run at least once before this.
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
            {
                // With no valid cursor position, the handle is hidden and the current selection is
                // kept unchanged.
                HideHandle();
                return;
            }

            _currentSelection = MapTransforms.WorldToWallGrid(wallPlanePos);

            // The wall is recalculated only when the end coordinate moves, not every frame.
            if (_selecting && _currentSelection != _selectionEnd)
            {
                _selectionEnd = _currentSelection;
                CalculateSelectedWall();
            }

            UpdateWallHandle(_currentSelection);
        }

        private void ClearSelectedWall()
        {
            _selectedWall.Clear();
            _selectedWallArray = null;
        }

        public void SetHeight(int height)
        {
            _height = height;
            
            if(_wallHandle != null)
                _wallHandle.SetWallHeight(height);
        }
        
        private void UpdateWallHandle(GridWallCoordinate currentSelection)
        {
            if (_wallHandle == null)
                return;

            Vector3 worldPos = MapTransforms.WallGridToWorld(currentSelection);
            _wallHandle.transform.position = worldPos;
            _wallHandle.gameObject.SetActive(true);
        }

        private void HideHandle()
        {
            if (_wallHandle == null)
                return;
            
            _wallHandle.gameObject.SetActive(false);
        }
        
        public DataWallSegmentPosition[] GetSelectedWallSegments()
        {
            return _selectedWallArray;
        }

        private void CalculateSelectedWall()
        {
            _selectedWall.Clear();

            var diffX = Mathf.Abs(_selectionEnd.x - _selectionStart.x);
            var diffZ = Mathf.Abs(_selectionEnd.z - _selectionStart.z);
            int x0 = _selectionStart.x;
            int x1 = _selectionStart.x;
            int y0 = _selectionStart.y;
            // The vertical range always comes from the start coordinate and _height; the end
            // coordinate's y is ignored.
            int y1 = _selectionStart.y + _height - 1;
            int z0 = _selectionStart.z;
            int z1 = _selectionStart.z;

            // The axis with the larger difference wins. Ties, including start equal to end, take
            // the z branch, where z1 = z0 − 1 and no segments are produced. Example: start
            // (2,0,5), end (6,0,6) and height 2 give x 2..5 and y 0..1, eight segments at z 5.
            if (diffX > diffZ)
            {
                x0 = Mathf.Min(_selectionStart.x, _selectionEnd.x);
                // Subtracting one counts the edges between the two grid points, so a drag spanning
                // four units yields four segments per row, not five.
                x1 = Mathf.Max(_selectionStart.x, _selectionEnd.x) - 1;
                
            }
            else
            {
                z0 = Mathf.Min(_selectionStart.z, _selectionEnd.z);
                z1 = Mathf.Max(_selectionStart.z, _selectionEnd.z) - 1;
            }

            for (int x = x0; x <= x1; x++)
            {
                for (int z = z0; z <= z1; z++)
                {
                    for (int y = y0; y <= y1; y++)
                    {
                        int xTop = x + 1;
                        int zTop = z + 1;
                        int yTop = y + 1;

                        if (diffX > diffZ)
                        {
                            // Along an x run each segment stays flat at the start z, spanning one
                            // unit in x and y; the z branch likewise keeps x at the start x.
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
