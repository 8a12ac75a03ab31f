/*
 * Holds the player's equipment state for other systems: the active hotbar slot, targeting settings
 * taken from that slot's item definition, the head and cosmetic head slots, and a map from slot
 * type to equipped item. The hotbar and head setters update the data and then raise their change
 * event. SetEquippedItem and ClearItemSlot raise no events.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Items.Container;
using CALVAREN.Items.Data;
using Moonfrost.Items;
using Moonfrost.Items.Data;

namespace Moonfrost
{
	public class PlayerEquipmentMediator
	{
		public class PlayerEquipmentData
		{
			public ItemSlot activeHotbarSlot;
			public ItemSlot headSlot;
			public ItemSlot headCosmeticSlot;
		}

		public class EquipmentTargetingConfig
		{
			public ItemAccessor Definition;
			public CALVAREN.WorldMap.AreaShape Shape = new CALVAREN.WorldMap.AreaShape();
			public bool? TargetsGround;
		}

		public Action OnActiveHotbarSlotChanged;
		public Action OnHeadEquipmentChanged;
		public Action<EquippableItem> OnItemEquipped;
		public Action<EquippableItem> OnItemUnequipped;
		public Action<ItemSlotModel> OnEquipmentOverrideSet;

		public PlayerEquipmentData EquipmentData { get; private set; }
		public EquipmentTargetingConfig TargetingConfig {  get; private set; }

		/// <summary>
		/// Seeded with Head, Hands and Carry mapped to null; writing any other slot type adds a
		/// key.
		/// </summary>
		Dictionary<SlotType, EquippableItem> m_equipableItems;

		public void SetEquipmentOverride(ItemSlotModel itemModel)
        {
			// Invoked without a null check, so at least one handler must be subscribed.
			OnEquipmentOverrideSet.Invoke(itemModel);
        }
		
		public PlayerEquipmentMediator()
		{
			EquipmentData = new PlayerEquipmentData();
			TargetingConfig = new EquipmentTargetingConfig();
			m_equipableItems = new Dictionary<SlotType, EquippableItem>()
			{
				{ SlotType.Head, null },
				{ SlotType.Hands, null },
				{ SlotType.Carry, null },
			};
		}

		public void SetEquippedItem(SlotType slotType, EquippableItem equippableItem)
		{
			m_equipableItems[slotType] = equippableItem;
		}

		/// <summary>
		/// Returns null both for a seeded slot that is empty and for a slot type never written.
		/// </summary>
		public EquippableItem GetItemFromSlot(SlotType slotType)
		{
			if (m_equipableItems.TryGetValue(slotType, out EquippableItem item))
			{
				return item;
			}

			return null;
		}

		public void ClearItemSlot(SlotType slotType)
		{
			// Keeps the key with a null value rather than removing it.
			m_equipableItems[slotType] = null;
		}

		public void SetActiveHotbarSlot(ItemSlot item)
		{
			// Skips only when both the slot and its definition are unchanged, so reselecting the
			// same slot after its definition changed still refreshes targeting and notifies.
			if (EquipmentData.activeHotbarSlot == item && TargetingConfig.Definition == item?.Definition)
			{
				return;
			}
			EquipmentData.activeHotbarSlot = item;
			TargetingConfig.Definition = item?.Definition;
			// With no slot or no definition, targeting falls back to a new AreaShape and
			// TargetsGround becomes false.
			TargetingConfig.Shape = item?.Definition?.AreaShape ?? new CALVAREN.WorldMap.AreaShape();
			TargetingConfig.TargetsGround = item?.Definition != null ? item?.Definition.TargetsGround : false;
			NotifyHotbarSlotChange();
		}

		public void SetHeadSlot(ItemSlot item, ItemSlot vanityItem)
		{
			EquipmentData.headSlot = item;
			EquipmentData.headCosmeticSlot = vanityItem;
			NotifyHeadEquipmentChange();
		}

		void NotifyHotbarSlotChange()
		{
			OnActiveHotbarSlotChanged?.Invoke();
		}

		void NotifyHeadEquipmentChange()
		{
			OnHeadEquipmentChanged?.Invoke();
		}
	}
}
