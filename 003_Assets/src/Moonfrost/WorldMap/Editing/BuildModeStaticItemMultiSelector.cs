/*
 * Collects static items the cursor passes over while a drag is held, counting only items whose
 * definition has a decoration or a door. Each frame, UpdateSelector looks up the hovered item.
 * During a selection, it appends that item whenever the hovered item changes to a new non-null one
 * and rebuilds the array GetSelectedItems returns. StartSelection seeds the list with the item
 * already hovered, and StopSelection clears everything.
 */
using Moonfrost.CameraService;
using Moonfrost.Items;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeStaticItemMultiSelector
    {
        private LayerMask _selectionMask;
        private StaticItem _currentSelection;
        private List<StaticItem> _selectedItems = new();
        private bool _selecting;
        private MapEditorSelectorOptions _options;
        private CameraInputTargeting _cameraInput;
        /// <summary>
        /// Snapshot rebuilt on every append; null until an item is added.
        /// </summary>
        private StaticItem[] _selectedItemsArray;

        public BuildModeStaticItemMultiSelector(CameraInputTargeting cameraInput, MapEditorSelectorOptions options, LayerMask selectionMask)
        {
            _cameraInput = cameraInput;
            _options = options;
            _selectionMask = selectionMask;
        }

        public void CleanUp()
        {
            _currentSelection = null;
            _selectedItems.Clear();
            _selectedItemsArray = null;
        }

        public void StartSelection()
        {
            if(!_selecting)
            {
                _selecting = true;
                _selectedItems.Clear();
                // With nothing hovered the list is empty, but the array keeps its earlier value,
                // which is null after StopSelection or CleanUp.
                if(_currentSelection != null)
                {
                    _selectedItems.Add(_currentSelection);
                    _selectedItemsArray = _selectedItems.ToArray();
                }
            }
        }

        public void StopSelection()
        {
            _selecting = false;
            _selectedItems.Clear();
            _selectedItemsArray = null;
            _currentSelection = null;
        }

        public bool UpdateSelector()
        {
            bool changed = false;
            StaticItem newItem = FindItem();
            // Items are appended in hover order with no duplicate check: hovering A, then empty
            // space, then A again adds A twice.
            if(_currentSelection != newItem)
            {
                if(_selecting && newItem != null)
                {
                    _selectedItems.Add(newItem);
                    _selectedItemsArray = _selectedItems.ToArray();
                    changed = true;
                }

                _currentSelection = newItem;
            }
            return changed;
        }

        public StaticItem[] GetSelectedItems()
        {
            return _selectedItemsArray;
        }

        private StaticItem FindItem()
        {
            if (!BuildModeSelectorHelper.TryGetCursorWorldPos(_cameraInput, _options, _selectionMask, out Vector3 worldPos, out Vector3 hitNormal, out RaycastHit hitInfo))
            {
                return null;
            }

            if (hitInfo.collider == null)
            {
                return null;
            }

            StaticItem newItem = hitInfo.transform.GetComponentInParent<StaticItem>();
            // Items with no definition, or with neither a decoration nor a door, count as nothing
            // hovered.
            if (newItem == null || newItem.Definition == null || (newItem.Definition.Decoration == null && newItem.Definition.Door == null))
            {
                return null;
            }
            return newItem;
        }
    }
}
