/*
 * Displays an inventory slot: the item's details through the item viewer and, for stackable items,
 * a shortened quantity label.
 */
using CALVAREN.Items.Container;

using Moonfrost.Items.Data;
using Moonfrost.UI.Utils;

using TMPro;

using UnityEngine;

namespace Moonfrost.UI.Components
{
    [RequireComponent(typeof(UIItemViewer))]
    public class UIItemSlotViewer : MonoBehaviour
    {
        [SerializeField] private UIItemViewer _itemViewer;
        [SerializeField] private RectTransform _itemQuantityPanel;
        [SerializeField] private TextMeshProUGUI _itemQuantityText;
        
        private void Reset()
        {
            // Editor Reset fills the viewer from the required component on the same object.
            _itemViewer = GetComponent<UIItemViewer>();
        }
        
        public void RefreshView(ItemSlot itemSlot)
        {
            if (itemSlot == null || itemSlot.Definition == null)
                return;

            if (_itemViewer != null)
            {
                // Only definitions that are client item accessors reach the viewer; other
                // definitions still get the quantity update below.
                if (itemSlot.Definition is ClientItemAccessor accessor)
                {
                    _itemViewer.RefreshView(accessor);
                }
            }

            SetItemQuantity(itemSlot);
        }

        private void SetItemQuantity(ItemSlot itemSlot)
        {
            bool isItemStackable = itemSlot.Definition.IsStackable;
            
            if (_itemQuantityPanel != null)
            {
                // The quantity panel is hidden for non-stackable items, and its text is left
                // untouched then.
                _itemQuantityPanel.gameObject.SetActive(isItemStackable);
            }

            if (isItemStackable && _itemQuantityText != null)
            {
                _itemQuantityText.text = NumberShortener.ShortenNumber(itemSlot.Quantity);
            }
        }
    }
}
