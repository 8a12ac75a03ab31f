/*
 * Fills a grid with one pooled item per floor skin and forwards each item's selection and hover to
 * events assigned in the inspector. RefreshData first returns every previous item to the pool
 * after clearing its skin and callbacks, then gets, wires and fills one item for each skin. An
 * empty sequence shows the empty-content parent instead of the content.
 */
using System.Collections.Generic;
using Moonfrost.Common.ObjectPooling;
using Moonfrost.WorldMap.Data;
using UnityEngine;
using UnityEngine.Events;

namespace Moonfrost.UI.Components
{
    public class UIFloorSkinSelectorGrid : MonoBehaviour
    {
        [SerializeField] private Transform                   _contentParent;
        [SerializeField] private Transform                   _emptyContentParent;
        [SerializeField] private UIFloorSkinSelectorGridItem _referenceItem;
        [SerializeField] private int                         _poolSize = 10;
        [SerializeField] private FloorSkinSelectedEvent      _onFloorSkinSelected;
        [SerializeField] private FloorSkinHoveredEvent _onFloorSkinHovered;

        private List<UIFloorSkinSelectorGridItem> _spawnedItems = new();
        private GameObjectPool<UIFloorSkinSelectorGridItem> _itemPool;

        private void Awake()
        {
            _itemPool = new GameObjectPool<UIFloorSkinSelectorGridItem>(_referenceItem, 0, _poolSize, _contentParent);
            // The reference item is only a template for the pool, so it is hidden to keep it out
            // of the grid.
            _referenceItem.gameObject.SetActive(false);
        }

        public void RefreshData(IEnumerable<FloorSkin> floorSkins)
        {
            ClearGrid();

            // The flag turns true on the first skin, so the sequence is enumerated only once and
            // never counted.
            var hasDataForView = false;
            foreach (FloorSkin floorSkin in floorSkins)
            {
                var newItem = _itemPool.Get(_contentParent);
                newItem.Init(OnFloorSkinSelected, OnFloorSkinHovered);
                newItem.Refresh(floorSkin);
                _spawnedItems.Add(newItem);

                hasDataForView = true;
            }

            if (_contentParent != null) _contentParent.gameObject.SetActive(hasDataForView);
            if (_emptyContentParent != null) _emptyContentParent.gameObject.SetActive(!hasDataForView);
        }

        private void OnFloorSkinSelected(FloorSkin floorSkin)
        {
            _onFloorSkinSelected?.Invoke(floorSkin);
        }

        private void OnFloorSkinHovered(FloorSkin floorSkin)
        {
            _onFloorSkinHovered?.Invoke(floorSkin);
        }

        private void ClearGrid()
        {
            foreach (var item in _spawnedItems)
            {
                // CleanUp runs before Release so that a pooled item keeps no skin or callbacks
                // from the previous refresh.
                item.CleanUp();
                _itemPool.Release(item);
            }

            _spawnedItems.Clear();
        }

        /// <summary>
        /// A concrete subclass lets Unity serialize the generic UnityEvent and show it in the
        /// inspector.
        /// </summary>
        [System.Serializable]
        public class FloorSkinSelectedEvent : UnityEvent<FloorSkin>
        {
        }

        [System.Serializable]
        public class FloorSkinHoveredEvent : UnityEvent<FloorSkin>
        {
        }
    }
}
