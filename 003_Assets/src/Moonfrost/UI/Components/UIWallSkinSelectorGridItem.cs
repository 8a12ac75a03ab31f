/*
 * One wall skin cell that remembers its skin and the grid's callbacks, and hands that skin back
 * when OnSelected or OnHighlighted is called.
 */
using System;

using Cysharp.Threading.Tasks;

using Moonfrost.WorldMap.Data;

using UnityEngine;

namespace Moonfrost.UI.Components
{
    public class UIWallSkinSelectorGridItem : MonoBehaviour
    {
        [SerializeField] private UIWallSkinViewer _wallSkinViewer;
        
        private WallSkin _wallSkin;
        
        private Action<WallSkin> _onSelected;
        private Action<WallSkin> _onHighlighted;

        public void Init(Action<WallSkin> onSelected, Action<WallSkin> onHighlighted)
        {
            _onSelected = onSelected;
            _onHighlighted = onHighlighted;
        }

        public void Refresh(WallSkin wallSkin)
        {
            _wallSkin = wallSkin;
            
            if (_wallSkinViewer != null)
            {
                // The view refresh is asynchronous and started without waiting, so Refresh returns
                // before the view may have finished updating.
                _wallSkinViewer.RefreshView(wallSkin).Forget();
            }
        }
        
        public void CleanUp()
        {
            // Resets the cell for pooling; callbacks stay null until Init runs again.
            _wallSkin = null;
            _onSelected = null;
            _onHighlighted = null;
        }
        
        public void OnSelected()
        {
            _onSelected?.Invoke(_wallSkin);
        }
        
        public void OnHighlighted(bool isHighlighted)
        {
            // Highlight end reports null instead of the skin.
            _onHighlighted?.Invoke(isHighlighted ? _wallSkin : null);
        }
    }
}
