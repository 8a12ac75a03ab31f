/*
 * Owns the player's equipment mediator and keeps equipped item instances in step with the active
 * hotbar slot or an override slot. Initialize creates the mediator, subscribes to its hotbar and
 * override events and hands it to the player profile; Destroy removes those handlers. Each change
 * unequips and destroys the Hands and Carry items before equipping the new slot's item. The result
 * is then reported through the mediator's OnItemEquipped, and the placement writer is updated when
 * one has been set.
 */
using System;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using UnityEngine;
using Moonfrost.Items;
using CALVAREN.Items.Container;
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;

namespace Moonfrost.Character
{
    /// <summary>
    /// Player Equipment Service
    /// </summary>
    public class PlayerEquipmentService : IGameService
    {
        string IGameService.Name => "Player Equipment Service";

        /// <summary>
        /// Created in Initialize, so it is null until the service has been initialized.
        /// </summary>
        private PlayerEquipmentMediator _equipmentMediator;
        public PlayerEquipmentMediator EquipmentMediator => _equipmentMediator;

        private EquippableItem m_currentItem;
        public EquippableItem CurrentItem
        {
            get => m_currentItem;
            set
            {
                if (m_currentItem == value)
                {
                    return;
                }

                m_currentItem = value;
            }
        }

        private PlayerProfile m_profile;

        #region Initialization
        void IGameService.Initialize(Action<bool> callback)
        {
            _equipmentMediator = new PlayerEquipmentMediator();

            _equipmentMediator.OnActiveHotbarSlotChanged += OnActiveHotbarSlotChanged;
            _equipmentMediator.OnEquipmentOverrideSet += OnEquipmentOverrideSet;
            ServiceLocator.Active.Get<PlayerProfile>().SetEquipmentMediator(_equipmentMediator);

            callback?.Invoke(true);
        }

        void IGameService.Destroy()
        {
            _equipmentMediator.OnActiveHotbarSlotChanged -= OnActiveHotbarSlotChanged;
            _equipmentMediator.OnEquipmentOverrideSet -= OnEquipmentOverrideSet;
        }
        #endregion Initialization

        #region ItemPlacement
        /// <summary>
        /// Optional; while it is null, equipping does not touch placement state.
        /// </summary>
        private ITargetingDataWriter _itemPlacementDataWriter;
        public void SetTargetingDataWriter(ITargetingDataWriter writer)
        {
            _itemPlacementDataWriter = writer;
        }

        #endregion ItemPlacement

        #region EquipAndUnequip
        private void Equip(ItemSlot containingSlot, ItemSlot coupledSlot = default)
        {
            // A coupled slot, when given, supplies the item definition, but item.Equip later still
            // receives the containing slot.
            ItemSlot relevantSlot = coupledSlot ?? containingSlot;
            ClientItemAccessor itemDefinition = relevantSlot?.Definition as ClientItemAccessor;

            // Empty slots, non-client definitions and definitions without equipment data all
            // report a null equip without unequipping anything here.
            if (itemDefinition == null || relevantSlot.IsEmpty || itemDefinition.Equipment == null)
            {
                _equipmentMediator.OnItemEquipped?.Invoke(null);
                return;
            }
            Debug.LogWarning("EQUIP -> " + relevantSlot.ItemId);

            // Clears whatever occupies the target slot first, so the old instance is destroyed
            // before the new one is stored.
            Unequip(itemDefinition.Equipment.Slot);

            EquippableItem item = itemDefinition.GetInstanceForCharacter();
            m_currentItem = item;
            SlotType itemSlot = itemDefinition.Equipment.Slot;
            // The slot is set even when the instance is null, and a null instance is then reported
            // as an empty equip.
            _equipmentMediator.SetEquippedItem(itemSlot, item);

            if (item == null)
            {
                _equipmentMediator.OnItemEquipped?.Invoke(null);
                return;
            }

            item.Equip(containingSlot);

            _equipmentMediator.OnItemEquipped?.Invoke(item);
            if (_itemPlacementDataWriter != null)
            {
                EquippableItem carryItem = _equipmentMediator.GetItemFromSlot(SlotType.Carry);

                // The placement writer follows the Carry slot: a placeable carry item is handed to
                // it, and the newly equipped item is hidden while placement is off. Any other case
                // clears the writer's item.
                if (carryItem != null && carryItem.Definition.IsPlaceable)
                {
                    if (!_itemPlacementDataWriter.IsPlacementEnabled())
                        item.gameObject.SetActive(false);

                    _itemPlacementDataWriter?.SetPlaceableItem(carryItem);
                }
                else
                {
                    _itemPlacementDataWriter?.SetPlaceableItem(null);
                }
            }
        }

        private void Unequip(SlotType slotType)
        {
            EquippableItem item = _equipmentMediator.GetItemFromSlot(slotType);
            if (item == null)
                return;

            // Listeners get OnItemUnequipped while the instance still exists; it is then
            // unequipped, destroyed and removed from the mediator, and only Hands and Carry
            // removals clear the placement writer's item.
            _equipmentMediator.OnItemUnequipped?.Invoke(item);

            if (slotType == SlotType.Hands || slotType == SlotType.Carry)
            {
                _itemPlacementDataWriter?.SetPlaceableItem(null);
            }

            item.Unequip();
            item.Destroy(new DestructionParameters());

            _equipmentMediator.ClearItemSlot(slotType);
        }

        public EquippableItem GetItemFromSlot(SlotType slotType)
        {
            return _equipmentMediator.GetItemFromSlot(slotType);
        }

        #endregion EquipAndUnequip

        #region Callbacks
        private void OnActiveHotbarSlotChanged()
        {
            UpdateActiveHotbarSlot(_equipmentMediator.EquipmentData.activeHotbarSlot);
        }

        private void UpdateActiveHotbarSlot(ItemSlot item)
        {
            // Both slots are emptied first, so switching from a carried item to a hand item, or
            // back, leaves only the new one equipped.
            Unequip(SlotType.Hands);
            Unequip(SlotType.Carry);
            Equip(item);
        }

        #region Overrides
        /// <summary>
        /// Reused for every override; each non-null model is deserialized into this same slot.
        /// </summary>
        private ItemSlot _equipmentOverride = new ItemSlot();

        private void OnEquipmentOverrideSet(ItemSlotModel itemModel)
        {
            // Runs without awaiting; the equip happens once deserialization completes.
            SetEquipmentOverride(itemModel).Forget();
        }

        private async UniTaskVoid SetEquipmentOverride(ItemSlotModel itemModel)
        {
            if (itemModel == null)
            {
                // A null model ends the override by re-equipping the active hotbar slot.
                OnActiveHotbarSlotChanged();
            }
            else
            {
                await _equipmentOverride.DeserializeFromModel(itemModel, ServiceLocator.Active.Get<ItemDataService>());
                UpdateActiveHotbarSlot(_equipmentOverride);
            }
        }
        #endregion Overrides
        #region Unused
        private void OnHeadEquipmentChanged()
        {
            UpdateItemSlotContent(_equipmentMediator.EquipmentData.headSlot, _equipmentMediator.EquipmentData.headCosmeticSlot);
        }

        private void UpdateItemSlotContent(ItemSlot slotMain, ItemSlot slotVanity = null)
        {
            Equip(slotMain, slotVanity);
        }

        #endregion Unused
        #endregion Callbacks
    }
}
