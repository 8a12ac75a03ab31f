/*
 * Displays the player's hotbar: one ItemSlotView per slot, a selection highlight, a preview button
 * for the current item, and charge and fuel readouts for that item. Initialize subscribes to
 * selection, equipment, scroll input and per-slot hotkeys, then builds the slots; Close undoes
 * those subscriptions. UpdateHotbar is the central refresh: it grows or shrinks the view list to
 * match the hotbar, redraws each slot and rebinds the charge and fuel providers to the current
 * slot. Hotkey, scroll and slot presses are ignored while the action mediator reports an action
 * executing.
 */
using System;
using System.Collections.Generic;
using Moonfrost.Character;
using Moonfrost.Character.Actions.Mediators;
using Moonfrost.Input;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using CALVAREN.Items.Container;
using CALVAREN.Items.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Moonfrost.UI
{
    public class HotbarView : UIScreenView, IDataSubscriber
    {
        [SerializeField]
        private GameObject _chargeContainer;
        [SerializeField]
        private RectTransform _chargeFill;
        /// <summary>
        /// Providers of the slot currently bound, kept so they can be unsubscribed before the next
        /// bind.
        /// </summary>
        private IChargeProvider _chargeProvider;
        private IFuelProvider _fuelProvider;
        [SerializeField]
        private GameObject _fuelContainer;
        [SerializeField]
        private TMP_Text _fuelCounter;
        [SerializeField]
        private PointerEventListener _hotbarButton;
        [SerializeField]
        private ItemSlotView _hotbarButtonPrevew;
        [SerializeField]
        private GameObject _hotbarContainer;
        [SerializeField]
        private ItemSlotView _hotbarItemPrefab;
        private List<ItemSlotView> _hotbarSlots = new List<ItemSlotView>();
        /// <summary>
        /// Index of the slot under the pointer, or -1 when none. A release on the hotbar button
        /// uses it to pick that slot.
        /// </summary>
        private int _hotbarSelection = -1;
        /// <summary>
        /// Stores the exact delegates so they can be removed later; entry i belongs to hotbar slot
        /// i.
        /// </summary>
        private List<Action> _hotbarCallbacks = new List<Action>();
        private Hotbar _hotbar;
        private InputManager _inputManager;
        private IActionMediatorInfo _actionMediatorInfoCache;
        /// <summary>
        /// Resolved from CharacterMaster on first use and cached once it is non-null.
        /// </summary>
        private IActionMediatorInfo _actionMediatorInfo
        {
            get
            {
                if (_actionMediatorInfoCache == null)
                {
                    _actionMediatorInfoCache = ServiceLocator.Active.Get<CharacterMaster>().ActionMediatorInfo;
                }

                return _actionMediatorInfoCache;
            }
        }

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            _hotbar = ServiceLocator.Active.Get<PlayerProfile>().Hotbar;
            _inputManager = ServiceLocator.Active.Get<InputManager>();
            Subscribe();
            InitializeHotbarButton();
            UpdateHotbar();
            SetHotbarVisible(true);
        }

        public override void Close()
        {
            base.Close();
            Unsubscribe();
        }

        private void Subscribe()
        {
            ServiceLocator.Active.Get<PlayerEquipmentService>().EquipmentMediator.OnActiveHotbarSlotChanged += OnActiveHotbarSlotChanged;
            _inputManager.PlayerInputMap.OnChangeEquippedItem += OnChangedEquipedItem;
            _hotbar.OnSelectionChanged += UpdateHotbar;
            SubscribeToHotbarKeys();
        }

        private void Unsubscribe()
        {
            ServiceLocator.Active.Get<PlayerEquipmentService>().EquipmentMediator.OnActiveHotbarSlotChanged -= OnActiveHotbarSlotChanged;
            _inputManager.PlayerInputMap.OnChangeEquippedItem -= OnChangedEquipedItem;
            _hotbar.OnSelectionChanged -= UpdateHotbar;
            UnsubscribeToHotbarKeys();
        }

        private void SubscribeToHotbarKeys()
        {
            int size = _hotbar.Size;
            for (int i = 0; i < size; ++i)
            {
                // Copies the loop variable so each closure captures its own slot index.
                int index = i;
                Action action = () =>
                {
                    if (_actionMediatorInfo != null && _actionMediatorInfo.IsCurrentlyExecuting)
                    {
                        return;
                    }
                    _hotbar.SetCurrentIndex(index);
                };
                _hotbarCallbacks.Add(action);
                _inputManager.PlayerInputMap.AddHotbarSlotAction(index, action);
            }
        }

        private void UnsubscribeToHotbarKeys()
        {
            // Removes only as many callbacks as both the hotbar size and the stored list allow, so
            // a size change since subscribing cannot index past the list.
            int size = Math.Min(_hotbar.Size, _hotbarCallbacks.Count);
            for (int i = 0; i < size; ++i)
            {
                Action callback = _hotbarCallbacks[i];
                _inputManager.PlayerInputMap.RemoveHotbarSlotAction(i, callback);
            }
            // Cleared so the next Subscribe starts from an empty list.
            _hotbarCallbacks.Clear();
        }

        private void OnActiveHotbarSlotChanged()
        {
            UpdateHotbar();
        }

        public void OnChangedEquipedItem(int directionInt)
        {
            // Zero means no scroll; a positive value scrolls right and a negative value scrolls
            // left.
            if ((directionInt == 0) || (_actionMediatorInfo != null && _actionMediatorInfo.IsCurrentlyExecuting))
            {
                return;
            }
            Hotbar.Direction direction = directionInt > 0 ? Hotbar.Direction.Right : Hotbar.Direction.Left;
            _hotbar.ScrollTo(direction);
        }

        /// <summary>
        /// Unsubscribes the previous providers first, so only the current slot drives the readouts.
        /// Each container is shown only when the slot has that provider, and both readouts refresh
        /// at once.
        /// </summary>
        public void BindToData(ItemSlot slot)
        {
            _chargeProvider?.Unsubscribe(UpdateCharge);
            _fuelProvider?.Unsubscribe(UpdateFuel);

            _chargeProvider = slot.ChargeProvider;
            _chargeContainer.SetActive(_chargeProvider != null);
            _chargeProvider?.Subscribe(UpdateCharge);
            UpdateCharge();

            _fuelProvider = slot.FuelProvider;
            _fuelContainer.SetActive(_fuelProvider != null);
            _fuelProvider?.Subscribe(UpdateFuel);
            UpdateFuel();
        }

        /// <summary>
        /// The slot argument is not used; whatever providers are bound get unsubscribed.
        /// </summary>
        public void UnbindFromData(ItemSlot slot)
        {
            _chargeProvider?.Unsubscribe(UpdateCharge);
            _fuelProvider?.Unsubscribe(UpdateFuel);
        }

        private void UpdateCharge()
        {
            if (_chargeProvider == null)
            {
                return;
            }

            // Only the x scale changes, filling the bar horizontally: a value of 1.3 shows as full
            // and -0.2 as empty.
            _chargeFill.localScale = new Vector3(Mathf.Clamp01(_chargeProvider.Value), _chargeFill.localScale.y, _chargeFill.localScale.z);
        }

        private void UpdateFuel()
        {
            if (_fuelProvider == null)
            {
                return;
            }

            _fuelCounter.text = _fuelProvider.Value.ToString();
        }

        private void InitializeHotbarButton()
        {
            // Pressing the hotbar button toggles the bar. Releasing while a slot is hovered
            // selects that slot and hides the bar, which allows a press-drag-release choice.
            _hotbarButton.OnPointerDownAction += delegate
            {
                ToggleHotbar();
            };
            _hotbarButton.OnPointerUpAction += delegate
            {
                if (_hotbarSelection >= 0)
                {
                    _hotbar.SetCurrentIndex(_hotbarSelection);
                    _hotbarSelection = -1;
                    SetHotbarVisible(false);
                }
            };
        }

        public void ToggleHotbar()
        {
            SetHotbarVisible(!_hotbarContainer.activeSelf);
        }

        private void SetHotbarVisible(bool visible)
        {
            _hotbarContainer.SetActive(visible);
            UpdateHotbar();
        }

        private void UpdateHotbar()
        {
            List<ItemSlot> content = _hotbar.GetContent();
            // New views are created until their number matches the hotbar. Their handlers are
            // wired once here and read SlotIndex when fired, so they follow whatever index SetItem
            // later assigns.
            while (content.Count > _hotbarSlots.Count)
            {
                ItemSlotView hotbarSlot = Instantiate(_hotbarItemPrefab, _hotbarContainer.transform);
                hotbarSlot.OnPointerDownAction += delegate
                {
                    if (_actionMediatorInfo != null && _actionMediatorInfo.IsCurrentlyExecuting)
                    {
                        return;
                    }
                    _hotbar.SetCurrentIndex(hotbarSlot.SlotIndex);
                };
                hotbarSlot.OnPointerEnterAction += delegate
                {
                    _hotbarSelection = hotbarSlot.SlotIndex;
                    hotbarSlot.SetHovered(true);
                };
                hotbarSlot.OnPointerExitAction += delegate
                {
                    _hotbarSelection = -1;
                    hotbarSlot.SetHovered(false);
                };
                _hotbarSlots.Add(hotbarSlot);
            }
            // Extra views are destroyed from the end until the counts match.
            while (content.Count < _hotbarSlots.Count)
            {
                Destroy(_hotbarSlots[_hotbarSlots.Count - 1].gameObject);
                _hotbarSlots.RemoveAt(_hotbarSlots.Count - 1);
            }

            int i = 0;
            foreach (ItemSlot slot in content)
            {
                _hotbarSlots[i].SetItem(slot, i);
                // The hovered look is kept only on the slot under the pointer.
                if (_hotbarSelection != i)
                {
                    _hotbarSlots[i].SetHovered(false);
                }
                // For the current slot, also updates the preview (hidden when the slot is empty)
                // and rebinds charge and fuel. If CurrentIndex matches no slot, the previous
                // binding stays.
                if (_hotbar.CurrentIndex == i)
                {
                    _hotbarSlots[i].SetSelected(true);
                    _hotbarButtonPrevew.SetItem(slot, i);
                    _hotbarButtonPrevew.gameObject.SetActive(!slot.IsEmpty);
                    BindToData(slot);
                }
                else
                {
                    _hotbarSlots[i].SetSelected(false);
                }

                ++i;
            }
        }
    }
}
