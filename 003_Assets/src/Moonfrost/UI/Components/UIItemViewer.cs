/*
 * Fills optional name, description, icon and rarity fields from a client item accessor; each field
 * is skipped if its reference is not assigned.
 */
using Moonfrost.Items.Data;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.Components
{
    public class UIItemViewer : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _itemNameText;
        [SerializeField] private TextMeshProUGUI _itemDescriptionText;
        [SerializeField] private Image _itemIcon;
        [SerializeField] private UIItemRarityView _itemRarityView;

        public void RefreshView(ClientItemAccessor itemAccessor)
        {
            // A null accessor or definition returns before any field changes, leaving the previous
            // item on screen.
            if (itemAccessor == null || itemAccessor.Definition == null)
                return;
            
            SetItemName(itemAccessor);
            SetItemDescription(itemAccessor);
            SetItemIcon(itemAccessor);
            SetRarity(itemAccessor);
        }

        private void SetItemName(ClientItemAccessor itemAccessor)
        {
            if (_itemNameText != null)
            {
                _itemNameText.text = itemAccessor.Name;
            }
        }

        private void SetItemIcon(ClientItemAccessor itemAccessor)
        {
            if (_itemIcon != null)
            {
                _itemIcon.sprite = itemAccessor.Thumbnail;
                // The icon is enabled whenever an assigned image receives a thumbnail, even a null
                // one.
                _itemIcon.enabled = true;
            }
        }

        private void SetItemDescription(ClientItemAccessor itemAccessor)
        {
            if (_itemDescriptionText != null)
            {
                _itemDescriptionText.text = itemAccessor.Description;
            }
        }

        private void SetRarity(ClientItemAccessor itemAccessor)
        {
            if (_itemRarityView != null)
            {
                RarityDefinition rarity = itemAccessor.Rarity;
                // Items without a rarity clear the stars instead of keeping the last item's count.
                if (rarity == null)
                {
                    _itemRarityView.ClearRarityView();
                    return;
                }

                // For example, a rarity with three stars leaves exactly three stars active.
                _itemRarityView.RefreshView(rarity);
            }
        }
    }
}
