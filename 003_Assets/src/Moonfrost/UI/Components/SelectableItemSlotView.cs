/*
 * An item slot view that toggles its own selected flag on each pointer press and reports the
 * change through OnSelected or OnDeselected, while hover enter and exit from the base class drive
 * its hovered look.
 */
using System;
using UnityEngine.EventSystems;

namespace Moonfrost.UI.Components
{
    public class SelectableItemSlotView : ItemSlotView
    {
        private bool _isSelected;

        public event Action<SelectableItemSlotView> OnSelected = slotView => { };
        public event Action<SelectableItemSlotView> OnDeselected = slotView => { };
        
        public override void OnPointerDown(PointerEventData data)
        {
            base.OnPointerDown(data);
            
            // SetSelected keeps this flag in step with outside changes, so the next press flips
            // from that state.
            _isSelected = !_isSelected;
            
            if(_isSelected)
                OnSelected(this);
            else
                OnDeselected(this);
        }
        
        public override void SetSelected(bool selected)
        {
            base.SetSelected(selected);
            _isSelected = selected;
        }

        protected override void Awake()
        {
            base.Awake();
            
            //Add hover event listeners
            OnPointerEnterAction -= OnPointerEntered;
            OnPointerEnterAction += OnPointerEntered;
            
            OnPointerExitAction -= OnPointerExited;
            OnPointerExitAction += OnPointerExited;
        }

        private void OnPointerExited()
        {
            SetHovered(false);
        }

        private void OnPointerEntered()
        {
            SetHovered(true);
        }

        private void OnDisable()
        {
            // Clears hover so a hidden slot is not left highlighted.
            OnPointerExited();
        }
    }
}
