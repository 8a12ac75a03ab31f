/*
 * Drives the door preview in build mode. SetSelectedItem replaces any existing preview with a
 * fresh instance of the chosen door. UpdateSelector, called repeatedly, makes the preview follow
 * the cursor: it snaps the preview onto a wall it points at and reports that wall's rotation
 * through OnRotationPressed. It then finds the map space under the door's shape, marks the preview
 * as placeable or not, and moves a temporary wall cut along with the preview. GetSelectedSpace
 * returns the space found on the last update, and CleanUp removes the cut and destroys the
 * preview.
 */
using System;
using Moonfrost.CameraService;
using CALVAREN;
using CALVAREN.Items;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using CALVAREN.WorldMap;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using UnityEngine;
using Space = Moonfrost.WorldMap.Space;

namespace Moonfrost.WorldMap.Editing
{
    //=========================================================================

    public class BuildModeDoorPlacementSelector
    {
        /// <summary>
        /// Layer given to the preview, so raycasts that skip the Ignore Raycast layer pass through
        /// it.
        /// </summary>
        private static readonly int kIgnoreRaycastLayer = LayerMask.NameToLayer("Ignore Raycast");
        
        
        private CameraInputTargeting        _cameraInput;
        private MapEditorSelectorOptions    _options;
        private LayerMask                   _selectionMask;
        private ClientItemAccessor          _doorItem;
        private DoorItem                    _staticItemPreview;
        private Map                         _map;
        /// <summary>
        /// The space found under the cursor on the last update, or null when none was found.
        /// </summary>
        private Space                       _selectedSpace;
        /// <summary>
        /// The space that currently holds the preview's wall cut; null when no cut exists.
        /// </summary>
        private Space                       _wallCutSpace;

        /// <summary>
        /// Raised with the rotation a door needs for the wall under the cursor: R0 for a
        /// left-facing wall and R270 for a right-facing one.
        /// </summary>
        public event Action<EnumRotation> OnRotationPressed;
        
        //---------------------------------------------------------------------

        public BuildModeDoorPlacementSelector(
            Map map,
            CameraInputTargeting cameraInput,
            MapEditorSelectorOptions options,
            LayerMask selectionMask)
        {

            _map           = map;
            _cameraInput   = cameraInput;
            _options       = options;
            _selectionMask = selectionMask;
        }
        
        //---------------------------------------------------------------------

        public void SetSelectedItem(ClientItemAccessor doorItem)
        {
            _doorItem = doorItem;
            // The old preview and its wall cut are removed before a preview for the new item is
            // created.
            CleanUp();
            CreateHandle();
        }

        //---------------------------------------------------------------------

        public Space GetSelectedSpace()
        {
            return _selectedSpace;
        }
        
        //---------------------------------------------------------------------

        public void CleanUp()
        {
            // The cut is removed while the preview still exists, because the removal call takes
            // the preview. DestroyHandle runs afterwards.
            if (_wallCutSpace != null && _staticItemPreview != null)
            {
                _map.Entities.DoorEntities.RemoveDoorWallCut(_staticItemPreview, _wallCutSpace);
            }
            _wallCutSpace = null;
            DestroyHandle();
        }
        
        //---------------------------------------------------------------------

        public void UpdateSelector()
        {
            if (_staticItemPreview == null)
            {
                return;
            }
            
            // When the cursor hits nothing, the preview is hidden and the selected space and wall
            // cut stay as they were.
            if (BuildModeSelectorHelper.TryGetCursorWorldPos(
                    _cameraInput,
                    _options,
                    _selectionMask, 
                    out Vector3 newPosition,
                    out _,
                    out RaycastHit hitInfo) == false)
            {
                HideHandle();
                return;
            }
            
            ShowHandle();

            AreaShape doorShape = _staticItemPreview.Shape;
            
            var wall = hitInfo.collider?.gameObject.GetComponentInParent<WallItem>();
            if (wall != null)
            {
                Vector3 wallPosition = MapTransforms.WallGridToWorld(wall.WallPosition.BottomLeftCoordinate);
                GridCoordinate wallBounds = wall.Shape.Bounds;
                // On a wall, the point is moved to the wall's base height and offset by a quarter
                // of the wall's bounds on the axis that matches its facing. For a left-facing wall
                // two units wide, x is set 0.5 below the wall's corner.
                newPosition.y = wallPosition.y;
                
                if (wall.Facing == WallFacing.Left )
                {
                    newPosition.x = wallPosition.x - wallBounds.x * 0.25f;
                    OnRotationPressed?.Invoke(EnumRotation.R0);
                }
                else if (wall.Facing == WallFacing.Right)
                {
                    newPosition.z = wallPosition.z - wallBounds.z * 0.25f;
                    OnRotationPressed?.Invoke(EnumRotation.R270);
                }
            }

            bool canPlace = false;
            
            _selectedSpace = _map.FindSpaceAt(newPosition, doorShape, EnumDirection.Down);
            if (_selectedSpace != null )
            {
                // Advancing the enumerator one step tells whether the space has at least one wall
                // without building a list. A door needs both a wall and a space that accepts its
                // shape.
                bool hasWalls = _selectedSpace.GetAllWalls().GetEnumerator().MoveNext();
                canPlace = _selectedSpace.CanAcceptShape(doorShape) && hasWalls;
            }
            
            _staticItemPreview.Puppet.UpdateIsPlaceable(canPlace);
            
            // The wall cut is touched only when the placement position changes, so a still cursor
            // does not remove and re-add the cut on every update.
            var newItemPosition = MapItemHelper.GetPreviewItemPlacementPos(doorShape, newPosition);

            if (newItemPosition != _staticItemPreview.transform.position)
            {
                // Destroy and create new hole for the new position
                if (_wallCutSpace != null)
                {
                    _map.Entities.DoorEntities.RemoveDoorWallCut(_staticItemPreview, _wallCutSpace);
                    _wallCutSpace = null;
                }
                
                _staticItemPreview.transform.position = newItemPosition;

                // A cut is added only where the door could be placed. Its space is stored so the
                // cut can be removed later.
                if (canPlace)
                {
                    _map.Entities.DoorEntities.AddDoorWallCut(_staticItemPreview, _selectedSpace);
                    _wallCutSpace = _selectedSpace;
                }
            }
        }

        //---------------------------------------------------------------------

        public void HideHandle()
        {
            if (_staticItemPreview != null)
            {
                _staticItemPreview.gameObject.SetActive(false);
            }
        }
        
        //---------------------------------------------------------------------

        private void ShowHandle()
        {
            if (_staticItemPreview != null)
            {
                _staticItemPreview.gameObject.SetActive(true);
            }
        }
        
        //---------------------------------------------------------------------

        private void CreateHandle()
        {
            if (_doorItem != null)
            {
                // The preview is set up so it is neither saved nor listed in the hierarchy, sits
                // on the Ignore Raycast layer and starts closed.
                _staticItemPreview = _doorItem.GetInstanceForDoorItem(null);
                if (_staticItemPreview != null)
                {
                    _staticItemPreview.gameObject.hideFlags = HideFlags.HideAndDontSave;
                    LegacyTools.SetLayerRecursively(_staticItemPreview.gameObject, kIgnoreRaycastLayer);
                    _staticItemPreview.SetIsOpen(false);
                }
            }
        }

        //---------------------------------------------------------------------

        private void DestroyHandle()
        {
            if (_staticItemPreview != null)
            {
                // Unity delays the Destroy until the end of the frame, but the reference is
                // dropped at once so later calls see no preview.
                UnityEngine.Object.Destroy(_staticItemPreview.gameObject);
                _staticItemPreview = null;
            }
        }
        
        //---------------------------------------------------------------------

        public void SetRotation(EnumRotation itemRotation)
        {
            if (_staticItemPreview != null)
            {
                _staticItemPreview.SetRotation(itemRotation);
            }
        }

        //---------------------------------------------------------------------
    }
}
