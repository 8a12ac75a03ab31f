/*
 * One entry in the side loot notification list, showing an item's icon, name and stacked quantity.
 * It also shows a "new" marker when the first-time-user item tracker says the item has not been
 * seen. Initialize must run before AddQuantity, because both redraw from the stored item. When the
 * entry is disabled the item is marked seen, so later entries for the same item show no marker.
 */
using Moonfrost.FTUE;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI
{
    public class UISideNotificationItemView : MonoBehaviour
    {
        [SerializeField]
        private Image _icon;

        [SerializeField]
        private TMP_Text _label;

        [SerializeField]
        private GameObject _counterContainer;

        [SerializeField]
        private TMP_Text _counter;

        [SerializeField]
        private GameObject _newIndicator;

        private ClientItemAccessor _item;
        private int _quantity;
        private FTUEItemManager _ftueItemManager;

        public void Initialize(ClientItemAccessor item, int quantity)
        {
            _item = item;
            _quantity = quantity;

            // Both the locator and the FTUE manager may be missing. In that case the marker stays
            // hidden and OnDisable records nothing.
            FTUEManager ftueManager = ServiceLocator.Active?.Get<FTUEManager>();
            _ftueItemManager = ftueManager?.FTUEItemManager;
            _newIndicator.SetActive(_ftueItemManager != null && !_ftueItemManager.HasSeenItem(item.Id));

            RefreshText();
        }

        public void AddQuantity(int quantity)
        {
            _quantity += quantity;
            RefreshText();
        }

        private void RefreshText()
        {
            _icon.sprite = _item.Thumbnail;
            _label.text = _item.Name;

            // The counter shows only for quantities of 2 or more. From 100 upward it reads "99+",
            // so 99 shows "99" and 150 shows "99+".
            if (_quantity <= 1)
            {
                _counterContainer.SetActive(false);
            }
            else
            {
                _counterContainer.SetActive(true);
                if (_quantity < 100)
                {
                    _counter.text = _quantity.ToString();
                }
                else
                {
                    _counter.text = "99+";
                }
            }
        }

        /// <summary>
        /// Unity can disable the object before Initialize has run, and the null check on _item
        /// skips that case.
        /// </summary>
        private void OnDisable()
        {
            if (_item != null && _ftueItemManager != null)
            {
                _ftueItemManager.SetItemSeen(_item.Id, true);
            }
        }
    }
}
