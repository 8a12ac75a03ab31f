/*
 * A ScrollRect that ignores pointer drags and scrolls only through ChangeScroll, keeping optional
 * up and down buttons enabled only while movement that way remains.
 */
using CALVAREN;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Moonfrost.UI.Components
{
    public class NoDragScrollRect:ScrollRect
    {
        [SerializeField] private Button _upButton;
        [SerializeField] private Button _downButton;

        /// <summary>
        /// Empty overrides stop drag events from moving the content.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData) { }
        public override void OnDrag(PointerEventData eventData) { }
        public override void OnEndDrag(PointerEventData eventData) { }

        public void ChangeScroll(float delta)
        {
            float value = verticalNormalizedPosition;
            // Clamped to 0..1, where 1 is the top: 0.9 + 0.2 gives 1, which disables the up
            // button.
            value = UnityEngine.Mathf.Clamp01(value + delta);
            verticalNormalizedPosition = value;
            
            if (_upButton != null)
                _upButton.interactable = value < 1f;
            
            if(_downButton != null)
                _downButton.interactable = value > 0f;
        }
    }
}
