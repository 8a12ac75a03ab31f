/*
 * Fills a grid with pooled item views, one per client item accessor, and relays each view's select
 * and hover callbacks to serialized UnityEvents. RefreshData first returns every current view to
 * the pool, then takes a view for each item, parents it under the content transform, wires the
 * callbacks and refreshes its display. The spawned list is what ClearGrid uses to know which views
 * to give back.
 */
using System.Collections.Generic;

using Moonfrost.Common.ObjectPooling;
using Moonfrost.Items.Data;

using UnityEngine;
using UnityEngine.Events;

namespace Moonfrost.UI.Components
{
    public class UIItemSelectorGrid : MonoBehaviour
    {
        [SerializeField] private Transform _contentParent;
        [SerializeField] private UIItemSelectorGridItem _referenceItem;
        [SerializeField] private int _poolSize = 10;
        
        [System.Serializable] public class ItemSelectedEvent : UnityEvent<ClientItemAccessor> {}
        [System.Serializable] public class ItemHoveredEvent : UnityEvent<ClientItemAccessor> {}
        
        [SerializeField] private ItemSelectedEvent _onItemSelected;
        [SerializeField] private ItemHoveredEvent _onItemHovered;
        
        private GameObjectPool<UIItemSelectorGridItem> _itemPool;
        private List<UIItemSelectorGridItem> _spawnedItems = new List<UIItemSelectorGridItem>();

        private void Awake()
        {
            // The pool gets no parent here, so each view is parented under the content transform
            // after Get; the template is then hidden so it does not show as a grid entry.
            _itemPool = new GameObjectPool<UIItemSelectorGridItem>(_referenceItem, 0, _poolSize, null);
            _referenceItem.gameObject.SetActive(false);
        }

        public void RefreshData(IEnumerable<ClientItemAccessor> items)
        {
            //Clear previous items before refreshing, most of the times we'll be updating data but
            // it's useful to plan ahead.
            ClearGrid();

            foreach (var item in items)
            {
                var itemView = _itemPool.Get();
                
                itemView.transform.SetParent(_contentParent);
                
                itemView.Init(OnItemSelected, OnItemHovered);
                itemView.Refresh(item);
                _spawnedItems.Add(itemView);
            }
        }
        
        private void OnItemSelected(ClientItemAccessor clientItemAccessor)
        {
            _onItemSelected?.Invoke(clientItemAccessor);
        }
        
        private void OnItemHovered(ClientItemAccessor clientItemAccessor)
        {
            // A hover end arrives here as a null accessor from the item view.
            _onItemHovered?.Invoke(clientItemAccessor);
        }
        
        private void ClearGrid()
        {
            foreach (var itemView in _spawnedItems)
            {
                // Callbacks are cleared before release so a reused view cannot call back with
                // stale data.
                itemView.CleanUp();
                _itemPool.Release(itemView);
            }
            _spawnedItems.Clear();
        }
    }
}
