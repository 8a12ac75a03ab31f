/*
 * One grid cell holding an item accessor and two callbacks supplied by the owning grid; the public
 * OnSelected and OnHighlighted pass the stored accessor to those callbacks.
 */
using System;

using Moonfrost.Items.Data;

using UnityEngine;

namespace Moonfrost.UI.Components
{
    public class UIItemSelectorGridItem : MonoBehaviour
    {
        [SerializeField] private UIItemViewer _itemViewer;
        
        private ClientItemAccessor _itemAccessor;
        
        private Action<ClientItemAccessor> _onSelected;
        private Action<ClientItemAccessor> _onHighlighted;

        public void Init(Action<ClientItemAccessor> onSelected, Action<ClientItemAccessor> onHighlighted)
        {
            _onSelected = onSelected;
            _onHighlighted = onHighlighted;
        }

        public void Refresh(ClientItemAccessor item)
        {
            _itemAccessor = item;

            if (_itemViewer != null)
            {
                _itemViewer.RefreshView(item);
            }
        }
        
        /// <summary>
        /// Drops the item and callbacks so a pooled cell holds no reference to old data until Init
        /// and Refresh run again.
        /// </summary>
        public void CleanUp()
        {
            _itemAccessor = null;
            _onSelected = null;
            _onHighlighted = null;
        }
        
        public void OnSelected()
        {
            _onSelected?.Invoke(_itemAccessor);
        }
        
        public void OnHighlighted(bool isHighlighted)
        {
            // Highlight end sends null instead of the item.
            _onHighlighted?.Invoke(isHighlighted ? _itemAccessor : null);
        }
    }
}
