/*
 * A condition on the player's items. A provider, stored by reference, picks one inventory from the
 * PlayerProfile: either the tool inventory or the build inventory. A scope then decides how the
 * list of item requirements must hold in that inventory: any, all or none. Evaluate connects these
 * on every call and fetches the profile lazily from the service locator. Each requirement is an
 * item id with a quantity, and both are passed to the inventory's CheckInventoryHasItem.
 */
using System;
using System.Collections.Generic;
using MFAttributes;
using CALVAREN.PlayerData;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.Behaviour
{
	public class InventoryCondition : VirtualCondition
	{
		[SerializeField]
		private List<InventoryRequirement> _itemRequirements;

		[SerializeReference]
		private InventoryConditionProvider _inventoryProvider;
		[SerializeReference]
		private InventoryConditionScope _inventoryScope;

		private PlayerProfile _playerProfileCache;
		private PlayerProfile _playerProfile => _playerProfileCache ??= ServiceLocator.Active.Get<PlayerProfile>();

		public override bool Evaluate(object target)
		{
			// Both _inventoryProvider and _inventoryScope must be assigned in the serialized data,
			// because they are dereferenced here without a null check.
			return _inventoryScope.Evaluate(_inventoryProvider.GetInventory(_playerProfile), _itemRequirements);
		}

		[Serializable]
		public abstract class InventoryConditionProvider
		{
			public abstract string Name { get; }
			public abstract Inventory GetInventory(PlayerProfile playerProfile);
		}

		public class ToolInventoryProvider : InventoryConditionProvider
		{
			public override string Name => "Tools Inventory";
			public override Inventory GetInventory(PlayerProfile playerProfile) => playerProfile.ToolInventory;
		}

		public class BuildInventoryProvider : InventoryConditionProvider
		{
			public override string Name => "Build Inventory";
			public override Inventory GetInventory(PlayerProfile playerProfile) => playerProfile.BuildInventory;
		}

		[Serializable]
		public abstract class InventoryConditionScope
		{
			public abstract string Name { get; }
			public abstract bool Evaluate(Inventory inventory, List<InventoryRequirement> inventoryRequirements);
		}

		public class AnyInventoryConditionScope : InventoryConditionScope
		{
			public override string Name => "Any";
			public override bool Evaluate(Inventory inventory, List<InventoryRequirement> inventoryRequirements)
			{
				// Returns true on the first requirement that is met; an empty requirement list
				// gives false.
				foreach (InventoryRequirement req in inventoryRequirements)
					if (inventory.CheckInventoryHasItem(req.ItemId, req.Quantity) == true)
						return true;
				return false;
			}
		}

		public class AllInventoryConditionScope : InventoryConditionScope
		{
			public override string Name => "All";
			public override bool Evaluate(Inventory inventory, List<InventoryRequirement> inventoryRequirements)
			{
				// Returns false on the first requirement that is not met; an empty requirement
				// list gives true.
				foreach (InventoryRequirement req in inventoryRequirements)
					if (inventory.CheckInventoryHasItem(req.ItemId, req.Quantity) == false)
						return false;
				return true;
			}
		}

		public class NoneInventoryConditionScope : InventoryConditionScope
		{
			public override string Name => "None";
			public override bool Evaluate(Inventory inventory, List<InventoryRequirement> inventoryRequirements)
			{
				// Returns false as soon as any requirement is met; an empty requirement list gives
				// true.
				foreach (InventoryRequirement req in inventoryRequirements)
					if (inventory.CheckInventoryHasItem(req.ItemId, req.Quantity) == true)
						return false;
				return true;
			}
		}

		[Serializable]
		public struct InventoryRequirement
		{
			[ItemDefinitionID]
			[SerializeField]
			public string ItemId;
			public int Quantity;
		}
	}
}
