/*
 * Press target that fires on pointer down. It first raises OnSellboxPressed with itself, so
 * listeners can read SellStack, then invokes its inspector-wired UnityEvent.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Moonfrost.UI.Screens.Inventory.Components
{
    public class UISellbox : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private bool _sellStack;
        [SerializeField]
        private UnityEvent _onPressed;

        public bool SellStack => _sellStack;

        public event Action<UISellbox> OnSellboxPressed;

        public void OnPointerDown(PointerEventData eventData)
        {
            OnSellboxPressed?.Invoke(this);
            _onPressed.Invoke();
        }
    }
}
