/*
 * Decides what a demolish action targets. On StartSelection it raycasts from the cursor, and the
 * collider it hits decides which of three sub-selectors takes over: wall, floor, or doors and
 * decorations. On each call, UpdateSelector forwards to the active sub-selector and copies its
 * latest result into one shared Selection object. It returns true only when that result changed.
 * StopSelection stops all three sub-selectors and clears the Selection, while CleanUp resets the
 * chosen type and collider and cleans up the sub-selectors.
 */
using Moonfrost.CameraService;
using CALVAREN.Items;
using Moonfrost.Items;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeDemolishingSelector
    {
        /// <summary>
        /// None means no demolishable structure was hit. UpdateSelector then reports no change.
        /// </summary>
        public enum SelectionTypeEnum
        {
            None,
            Floor,
            Wall,
            DoorOrDecorations,
        }
        
        /// <summary>
        /// Only the array that matches the current selection type is filled; the others stay null.
        /// </summary>
        public class Selection
        {
            public GridFloorCoordinate[] FloorCoordinates;
            public DataWallSegmentPosition[] WallPositions;
            public StaticItem[] StaticItems;

            /// <summary>
            /// Sets the arrays to null rather than emptying them, so readers must handle null.
            /// </summary>
            public void Clear()
            {
                FloorCoordinates = null;
                WallPositions = null;
                StaticItems = null;
            }
        }
        
        private LayerMask _selectionMask;
        private bool _selecting;
        /// <summary>
        /// The last collider hit by the cursor raycast. A miss keeps the previous value.
        /// </summary>
        private Collider _selectedCollider;

        private SelectionTypeEnum _selectionType;
        
        private MapEditorSelectorOptions             _options;
        private CameraInputTargeting                 _cameraInput;
        private BuildModeFloorGridSelector           _floorGridSelector;
        private BuildModeWallTileSelector            _wallTileSelector;
        private BuildModeStaticItemMultiSelector     _staticItemMultiSelector;

        public SelectionTypeEnum SelectionType => _selectionType;

        /// <summary>
        /// A single instance, created in the constructor and reused. GetSelection hands out this
        /// same object.
        /// </summary>
        private Selection _currentSelection;
        
        //---------------------------------------------------------------------

        public BuildModeDemolishingSelector(
            CameraInputTargeting cameraInput,
            MapEditorSelectorOptions options,
            BuildModeFloorGridSelector floorGridSelector,
            BuildModeWallTileSelector wallTileSelector,
            BuildModeStaticItemMultiSelector staticItemMultiSelector,
            LayerMask selectionMask)
        {
            _cameraInput              = cameraInput;
            _options                  = options;
            _selectionMask            = selectionMask;
            _floorGridSelector        = floorGridSelector;
            _wallTileSelector         = wallTileSelector;
            _staticItemMultiSelector = staticItemMultiSelector;
            _currentSelection = new Selection();
        }

        //---------------------------------------------------------------------

        public void CleanUp()
        {
            _selectionType = SelectionTypeEnum.None;
            _selectedCollider = null;
            
            _floorGridSelector.CleanUp();
            _wallTileSelector.CleanUp();
            _staticItemMultiSelector.CleanUp();
        }
        
        //---------------------------------------------------------------------

        public void StartSelection()
        {
            // A new pick happens when no selection is running, or when one is running but nothing
            // has been hit yet. Once a collider is held during a selection, further calls do
            // nothing.
            if (_selecting == false || _selectedCollider == null)
            {
                _selecting = true;
                UpdateSelectedStructure();
                SetSelectionType();
            }
        }

        //---------------------------------------------------------------------
        
        private void SetSelectionType()
        {
            // Reset first, so a hit on something that cannot be demolished leaves the type None.
            _selectionType = SelectionTypeEnum.None;
            
            if (_selectedCollider == null)
            {
                return;
            }
            
            // Checked in the order wall, floor, then static item, so a collider that has both a
            // wall and a floor parent is treated as a wall.
            var wall = _selectedCollider.GetComponentInParent<WallItem>();
            if (wall != null)
            {
                _selectionType = SelectionTypeEnum.Wall;
                // Each branch refreshes its sub-selector, starts it and stores its first result,
                // so the Selection already holds data when StartSelection returns.
                _wallTileSelector.UpdateSelector();
                _wallTileSelector.StartSelection();
                _currentSelection.WallPositions = _wallTileSelector.GetSelectedWallSegments();
                return;
            }

            var floor = _selectedCollider.GetComponentInParent<FloorTileComponent>();
            if (floor != null)
            {
                _selectionType = SelectionTypeEnum.Floor;
                _floorGridSelector.UpdateSelector();
                _floorGridSelector.StartSelection();
                _currentSelection.FloorCoordinates = _floorGridSelector.GetSelectedFloor();
                return;
            }
            
            var staticItem = _selectedCollider.GetComponentInParent<StaticItem>();
            // A static item qualifies only when its definition marks it as a decoration or a door.
            // Any other static item leaves the type None.
            if (staticItem != null && staticItem.Definition != null)
            {
                if (staticItem.Definition.Decoration != null ||
                    staticItem.Definition.Door != null)
                {
                    _selectionType = SelectionTypeEnum.DoorOrDecorations;
                    _staticItemMultiSelector.UpdateSelector();
                    _staticItemMultiSelector.StartSelection();
                    _currentSelection.StaticItems = _staticItemMultiSelector.GetSelectedItems();
                    return;
                }
            }
        }
        
        //---------------------------------------------------------------------

        public void StopSelection()
        {
            // All three sub-selectors are stopped, not just the active one. The held collider is
            // not cleared here, but the next StartSelection picks again because the selecting flag
            // is now false.
            _selecting = false;
            _selectionType = SelectionTypeEnum.None;
            _floorGridSelector.StopSelection();
            _wallTileSelector.StopSelection();
            _staticItemMultiSelector.StopSelection();
            ClearSelection();
        }
        
        //---------------------------------------------------------------------

        public bool UpdateSelector()
        {
            bool newSelect = false;
            // Only the sub-selector for the current type is updated. With None nothing runs and
            // the method returns false.
            switch (_selectionType)
            {
                case SelectionTypeEnum.Floor:
                    if (_floorGridSelector.UpdateSelector())
                    {
                        _currentSelection.FloorCoordinates = _floorGridSelector.GetSelectedFloor();
                        newSelect = true;
                    }
                    break;
                case SelectionTypeEnum.Wall:
                    if (_wallTileSelector.UpdateSelector())
                    {
                        _currentSelection.WallPositions = _wallTileSelector.GetSelectedWallSegments();
                        newSelect = true;
                    }
                    break;
                case SelectionTypeEnum.DoorOrDecorations:
                    if (_staticItemMultiSelector.UpdateSelector())
                    {
                        _currentSelection.StaticItems = _staticItemMultiSelector.GetSelectedItems();
                        newSelect = true;
                    }
                    break;
            }

            return newSelect;
        }
        
        //---------------------------------------------------------------------

        private bool UpdateSelectedStructure()
        {
            // Only the hit info is used; the cursor position outputs are discarded. Returns true
            // only when a different collider from before was hit.
            if (BuildModeSelectorHelper.TryGetCursorWorldPos(
                    _cameraInput,
                    _options,
                    _selectionMask,
                    out _,
                    out _,
                    out var hitInfo) )
            {
                if (_selectedCollider != hitInfo.collider)
                {
                    _selectedCollider = hitInfo.collider;
                    return true;
                }
            }

            return false;
        }
        
        //---------------------------------------------------------------------

        public Selection GetSelection()
        {
            // Callers get the live object, so its arrays change with later updates and are set to
            // null by StopSelection.
            return _currentSelection;
        }
        
        //-------------------------------------------------------------------------

        private void ClearSelection()
        {
            _currentSelection.Clear();
        }
        
        //-------------------------------------------------------------------------
    }
}
