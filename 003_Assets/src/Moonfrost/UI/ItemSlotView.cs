/*
 * View for one item slot that mirrors an ItemSlot's contents, shows hover and selection images and
 * labels its hotkey. SetItem binds a slot and subscribes to its OnChanged. Each change toggles the
 * empty and filled roots, refreshes the item viewer and rebinds every child IDataSubscriber.
 * Pointer enter and exit from the PointerEventListener base drive hover, pointer down raises
 * OnClicked, and OnDestroy undoes the slot subscription and the bindings.
 */
using System;
using CALVAREN.Items.Container;
using CALVAREN.Items.Data;
using Moonfrost.Items;
using Moonfrost.UI.Components;
using MFAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Moonfrost.UI
{
    public class ItemSlotView : PointerEventListener
    {
        public bool IsEmpty { get { return CurrentItem.IsEmpty; } }
        public ItemSlot CurrentItem { get { return _currentItem; } }
        public int SlotIndex { get { return _slotIndex; } }

        [SerializeField] protected RectTransform _emptySlot;
        [SerializeField] protected RectTransform _filledSlot;
        [SerializeField] protected UIItemSlotViewer _itemViewer;

        [SerializeField]  private Image _hover;
        [SerializeField]  private Image _selected;
        [SerializeField]  private TextMeshProUGUI _hotkeyLabel;

        private IDataSubscriber[] _bindedElements;
        private ItemSlot _currentItem;
        private int _slotIndex;

        /// <summary>
        /// The no-op initial handlers let these events be invoked without a null check.
        /// </summary>
        public event Action<ItemSlotView> OnClicked = slotView => { };
        public event Action<ItemSlotView> OnHovered = slotView => { };

        [SerializeField] private UnityEvent<ItemSlotView> _onSelected = new UnityEvent<ItemSlotView>();
        [SerializeField] private UnityEvent<ItemSlotView> _onHover = new UnityEvent<ItemSlotView>();

        protected virtual void Awake()
        {
            // Collected only once. By default this includes components on this object and skips
            // inactive children, and subscribers added later are never bound.
            _bindedElements = GetComponentsInChildren<IDataSubscriber>();

            SetSelected(false);
            SetHovered(false);

            // Removing each handler before adding it prevents duplicate handlers.
            this.OnPointerEnterAction -= OnPointerEntered;
            this.OnPointerEnterAction += OnPointerEntered;
            this.OnPointerExitAction -= OnPointerExited;
            this.OnPointerExitAction += OnPointerExited;
        }

        /// <summary>
        /// The slot must be non-null because it is subscribed to directly. The previous slot's
        /// handler is removed first, so only the current slot triggers refreshes. Example: index 0
        /// shows the hotkey label "1".
        /// </summary>
        public virtual void SetItem(ItemSlot slot, int index = 0)
        {
            if (_currentItem != null)
            {
                _currentItem.OnChanged -= OnItemSlotChanged;
            }

            _currentItem = slot;
            _slotIndex = index;

            _currentItem.OnChanged += OnItemSlotChanged;

            if (_hotkeyLabel)
            {
                _hotkeyLabel.text = (index + 1).ToString();
            }

            // Refreshes immediately instead of waiting for the slot's next change.
            OnItemSlotChanged();
        }

        /// <summary>
        /// Hover events fire whenever hover is true, even if the slot is already hovered or has no
        /// hover image.
        /// </summary>
        public void SetHovered(bool hover)
        {
            if (hover)
            {
                _onHover.Invoke(this);
                OnHovered(this);
            }
            
            if (_hover == null)
            {
                return;
            }

            _hover.enabled = hover;
        }

        /// <summary>
        /// _onSelected fires on every call with true, even when the slot is already selected. The
        /// image is written only when its state changes.
        /// </summary>
        public virtual void SetSelected(bool selected)
        {
            if (selected)
            {
                _onSelected.Invoke(this);
            }

            if (_selected == null || _selected.enabled == selected)
            {
                return;
            }
            
            _selected.enabled = selected;
        }

        /// <summary>
        /// Requires a slot assigned by SetItem. The viewer is refreshed only when the slot holds an
        /// item, but subscribers are rebound in both cases.
        /// </summary>
        protected virtual void OnItemSlotChanged()
        {
            bool empty = _currentItem.IsEmpty;

            SetEmptySlot();

            if (_itemViewer != null)
            {
                _itemViewer.gameObject.SetActive(!empty);

                if (!empty)
                {
                    _itemViewer.RefreshView(_currentItem);
                }
            }

            if (_bindedElements != null)
            {
                foreach (var item in _bindedElements)
                {
                    item.BindToData(_currentItem);
                }
            }
        }

        protected virtual void SetEmptySlot()
        {
            bool empty = _currentItem.IsEmpty;

            if (_emptySlot != null)
            {
                _emptySlot.gameObject.SetActive(empty);
            }

            if (_filledSlot != null)
            {
                _filledSlot.gameObject.SetActive(!empty);
            }
        }

        private void OnDestroy()
        {
            if (_currentItem != null)
            {
                _currentItem.OnChanged -= OnItemSlotChanged;
            }

            if (_bindedElements != null)
            {
                foreach (var bindable in _bindedElements)
                {
                    bindable.UnbindFromData(_currentItem);
                }
            }
        }

        /// <summary>
        /// Calls base first, so OnPointerDownAction subscribers run before OnClicked.
        /// </summary>
        public override void OnPointerDown(PointerEventData data)
        {
            base.OnPointerDown(data);

            OnClicked(this);
        }

        private void OnPointerExited()
        {
            SetHovered(false);
        }

        private void OnPointerEntered()
        {
            SetHovered(true);
        }

        /// <summary>
        /// Clears hover so that a slot disabled under the pointer does not show a stale hover image
        /// when it is re-enabled. Passing false raises no hover events.
        /// </summary>
        private void OnDisable()
        {
            OnPointerExited();
        }
    }
}
