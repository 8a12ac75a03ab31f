/*
 * Turns the EventSystem's pointer down, up, enter and exit callbacks into plain C# events, so
 * other code can react without implementing the handler interfaces. The handlers are virtual, and
 * an override must call base to keep its event raised, as ItemSlotView does for pointer down.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Moonfrost.UI
{
    public class PointerEventListener : MonoBehaviour,
        IPointerDownHandler,
        IPointerUpHandler,
        IPointerEnterHandler,
        IPointerExitHandler
    {
        /// <summary>
        /// Each event is null-checked on invoke, so raising one with no subscribers does nothing.
        /// </summary>
        public event Action OnPointerUpAction;
        public event Action OnPointerDownAction;
        public event Action OnPointerEnterAction;
        public event Action OnPointerExitAction;

        public virtual void OnPointerDown(PointerEventData data)
        {
            OnPointerDownAction?.Invoke();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            OnPointerEnterAction?.Invoke();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            OnPointerExitAction?.Invoke();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            OnPointerUpAction?.Invoke();
        }
    }
}
