/*
 * A Button that raises OnHighlighted with true when the pointer enters and the button ends up
 * highlighted or selected, and with false when the pointer leaves and it is no longer highlighted.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Moonfrost.UI.Components
{
    using UnityEngine.Events;

    public class UIMoonfrostButton : Button
    {
        [System.Serializable]
        public class ButtonHighlightedEvent : UnityEvent<bool> {}
        
        public ButtonHighlightedEvent OnHighlighted = new ButtonHighlightedEvent();
        
        public override void OnPointerEnter(PointerEventData eventData)
        {
            // The base call runs first so the selection state checked below is already updated.
            base.OnPointerEnter(eventData);
            if (IsHighlighted() || currentSelectionState == SelectionState.Selected)
            {
                OnHighlighted?.Invoke(true);
            }
        }
        
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            if (!IsHighlighted())
            {
                OnHighlighted?.Invoke(false);
            }
        }
    }
}
