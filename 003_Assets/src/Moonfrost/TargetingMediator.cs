/*
 * Stores the current pointer targeting state behind reader and writer interfaces: a target holder,
 * the pending command and the placeable item. Reads go through whichever holder was last passed to
 * SetTarget. A new holder raises OnTargetChanged and a new command raises OnTargetValidated, each
 * only when the value differs.
 */
using CALVAREN.WorldMap;
using UnityEngine.InputSystem.XR;
using System;
using UnityEngine;
using Moonfrost.Items;
using CALVAREN.Items.SlotType;
using Moonfrost.Buildings.View;
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Salvaging;
using Moonfrost.Items.Data;
using Moonfrost.Character;

namespace Moonfrost
{
	public class TargetingMediator : ITargetingDataWriter, ITargetingDataReader
	{
		bool _isPickupEnabled;
		bool _isPlacementEnabled;
		
		/// <summary>
		/// Starts with a fresh holder so the getters have one to read before the first SetTarget.
		/// </summary>
		TargetingData _targetingData = new TargetingData { TargetHolder = new PointerTargetHolder() };

		/// <summary>
		/// Initialised with empty handlers, so both can be raised below without a null check.
		/// </summary>
		public event Action OnTargetChanged = () => { };
		public event Action OnTargetValidated = () => { };
		public event Action<ITarget> OnCommandQueued;
		public event Action<ITarget> OnCommandExecution;
		public event Action<ITarget> OnCommandCancelled;
		public event Action OnCommandsReset;

		public Command Command
		{
			get => _targetingData.Command;
			set
			{
				if (_targetingData.Command == value)
				{
					return;
				}
				_targetingData.Command = value;
				OnTargetValidated();
			}
		}

		public ITarget GetGroundTarget()
		{
			return _targetingData.TargetHolder.GroundTarget;
		}

		public Vector3 GetPreciseGroundPosition()
		{
			return _targetingData.TargetHolder.PreciseGroundTarget;
		}

		public ITarget GetUseTarget()
		{
			return _targetingData.TargetHolder.UseTarget;
		}

		public ITarget GetInteractTarget()
		{
			return _targetingData.TargetHolder.InteractionTarget;
		}

		public CollisionFinder GetCollisionFinder()
		{
			return _targetingData.TargetHolder.CollisionFinder;
		}

		public Vector3 GetCharacterPosition()
		{
			return _targetingData.TargetHolder.CharacterPosition;
		}

		public EquippableItem GetPlaceableItem()
		{
			return _targetingData.PlaceableItem;
		}

		public bool IsPickupEnabled()
		{
			return _isPickupEnabled;
		}

		public bool IsPlacementEnabled()
		{
			return _isPlacementEnabled;
		}

		public void SetPlaceableItem(EquippableItem item)
		{
			// Unlike the holder and command setters, this raises no event.
			_targetingData.PlaceableItem = item;
		}

		public void SetTarget(PointerTargetHolder target)
		{
			if (_targetingData.TargetHolder == target)
            {
				return;
            }
			_targetingData.TargetHolder = target;
			OnTargetChanged();
		}

		public bool ShouldHighlightOnUse()
		{
			// Reads the flag from the current holder, so its value changes whenever SetTarget
			// swaps holders.
			return _targetingData.TargetHolder.shouldSelectUseTarget;
		}
	}
}
