/*
 * Shows details for one inventory slot. The whole panel is hidden for a null or empty slot;
 * otherwise the slot viewer is refreshed, and the sell-value row appears only for items with a
 * nonzero sell value.
 */
using CALVAREN.Items.Container;
using Moonfrost.UI.Components;
using Moonfrost.UI.Screens.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost.UI.Screens.Inventory.Components
{
    public class UIInventoryItemInfoPanel : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _itemInfoPanel;
        [SerializeField]
        [FormerlySerializedAs("_uiItemViewer")]
        private UIItemSlotViewer _uiItemSlotViewer;
        [SerializeField]
        private RectTransform _sellValuePanel;
        [SerializeField]
        private TextMeshProUGUI _sellValueText;

        public void RefreshData(ItemSlot itemSlot)
        {
            bool isSlotValid = (itemSlot != null) && (!itemSlot.IsEmpty);
            _itemInfoPanel.gameObject.SetActive(isSlotValid);

            // With no slot viewer assigned, the sell-value row is also left unchanged.
            if (isSlotValid && _uiItemSlotViewer != null)
            {
                _uiItemSlotViewer.RefreshView(itemSlot);
                SetSellValue(itemSlot);
            }
        }

        private void SetSellValue(ItemSlot itemSlot)
        {
            // A sell value of 0 hides the row; a value of 25 shows it with the text "25".
            bool showSellValue = (itemSlot?.Definition != null) && (itemSlot.Definition.ItemSellValue != 0);
            _sellValuePanel.gameObject.SetActive(showSellValue);

            if (showSellValue && _sellValueText != null)
            {
                _sellValueText.text = itemSlot.Definition.ItemSellValue.ToString();
            }
        }
    }
}
