/*
 * One cell of the floor skin grid. It holds a skin and the grid's callbacks, shows the skin
 * through its viewer, and reports selection or highlighting back to the grid.
 */
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.UI.Components
{
    public class UIFloorSkinSelectorGridItem : MonoBehaviour
    {
        [SerializeField] private UIFloorSkinViewer _floorSkinViewer;

        private FloorSkin       _floorSkin;
        private Action<FloorSkin> _onSelected;
        private Action<FloorSkin> _onHighlighted;

        public void Init(Action<FloorSkin> onSelected, Action<FloorSkin> onHighlighted)
        {
            _onSelected    = onSelected;
            _onHighlighted = onHighlighted;
        }

        public void Refresh(FloorSkin floorSkin)
        {
            _floorSkin = floorSkin;
            if (_floorSkinViewer != null) _floorSkinViewer.RefreshView(floorSkin).Forget();
        }

        public void CleanUp()
        {
            _floorSkin     = null;
            _onSelected    = null;
            _onHighlighted = null;
        }

        public void OnSelected()
        {
            // After CleanUp both callbacks are null, so selecting or highlighting does nothing
            // until Init is called again.
            _onSelected?.Invoke(_floorSkin);
        }

        public void OnHighlighted(bool isHighlighted)
        {
            // Losing the highlight reports null, which the grid forwards as a hover with no skin.
            _onHighlighted?.Invoke(isHighlighted ? _floorSkin : null);
        }
    }
}
