/*
 * Fills a grid with pooled wall skin views and relays their select and hover callbacks to
 * serialized UnityEvents. RefreshData returns every current view to the pool, then for each skin
 * takes a view under the content transform, wires the grid's handlers and starts its refresh. The
 * spawned list tracks exactly the views that ClearGrid must release.
 */
using System.Collections.Generic;

using Moonfrost.Common.ObjectPooling;
using Moonfrost.WorldMap.Data;

using UnityEngine;
using UnityEngine.Events;

namespace Moonfrost.UI.Components
{
    public class UIWallSkinSelectorGrid : MonoBehaviour
    {
        [SerializeField] private Transform _contentParent;
        [SerializeField] private UIWallSkinSelectorGridItem _referenceItem;
        [SerializeField] private int _poolSize = 10;
        
        [System.Serializable] public class WallSkinSelectedEvent : UnityEvent<WallSkin> {}
        [System.Serializable] public class WallSkinHoveredEvent : UnityEvent<WallSkin> {}
        
        [SerializeField] private WallSkinSelectedEvent _onWallSkinSelected;
        [SerializeField] private WallSkinHoveredEvent _onWallSkinHovered;
        
        private GameObjectPool<UIWallSkinSelectorGridItem> _itemPool;
        private List<UIWallSkinSelectorGridItem> _spawnedItems = new List<UIWallSkinSelectorGridItem>();

        private void Awake()
        {
            // The content transform is given to both the pool and each Get call, so no separate
            // reparenting step follows.
            _itemPool = new GameObjectPool<UIWallSkinSelectorGridItem>(_referenceItem, 0, _poolSize, _contentParent);
            // Hides the template so it does not appear among the entries.
            _referenceItem.gameObject.SetActive(false);
        }

        public void RefreshData(IEnumerable<WallSkin> wallSkins)
        {
            //Clear previous skins before refreshing, most of the times we'll be updating data but
            // it's useful to plan ahead.
            ClearGrid();

            foreach (var wallSkin in wallSkins)
            {
                var itemView = _itemPool.Get(_contentParent, true);
                itemView.Init(OnWallSkinSelected, OnWallSkinHovered);
                itemView.Refresh(wallSkin);
                _spawnedItems.Add(itemView);
            }
        }
        
        private void OnWallSkinSelected(WallSkin wallSkin)
        {
            _onWallSkinSelected?.Invoke(wallSkin);
        }
        
        private void OnWallSkinHovered(WallSkin wallSkin)
        {
            // A hover end arrives here as a null skin.
            _onWallSkinHovered?.Invoke(wallSkin);
        }
        
        private void ClearGrid()
        {
            foreach (var item in _spawnedItems)
            {
                // Clearing callbacks before release keeps a reused view from reporting to old
                // handlers.
                item.CleanUp();
                _itemPool.Release(item);
            }
            _spawnedItems.Clear();
        }
    }
}
