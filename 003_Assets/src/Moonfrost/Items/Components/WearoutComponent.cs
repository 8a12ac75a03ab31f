/*
 * Counts an equippable item's remaining durability and breaks the item when it runs out.
 * Initialise loads the wearout data stored under this component's name in the owner definition's
 * additional data. It also subscribes to that data's changes, which copy it into the containing
 * slot. In a use, PreUse marks the item broken on its last use. PostUse then spends one point only
 * when the owner reports success, clears the slot at zero, and warns at the threshold.
 */
using System;
using CALVAREN.Items.Container;
using CALVAREN.Items.Data;
using Moonfrost.Services;
using Moonfrost.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Moonfrost.Items.Components
{
	public class WearoutComponent : ItemComponent<EquippableItem, ITarget>, IDefinitiveItemComponent
	{
		[SerializeField] private UnityEvent _onItemBreak = new UnityEvent();
		[SerializeField] private UnityEvent _onNearBreaking = new UnityEvent();
		[SerializeField] private UnityEvent _onIndicatorTrigger = new UnityEvent();

		private const string NOTIFICATION_TYPEID = "wearout_broken";

		/// <summary>
		/// Fixed warning threshold: durability 5 dropping to 4 on a use sends the near-breaking
		/// notification and events.
		/// </summary>
		private int _triggerOnRemainingUses = 4;
		private int _usesRemaining = 1;

		private Action DurabilityChangedHandler = () => { };
		private CustomPropertyData<WearoutData, ItemSlotAdditionalData> wearoutProperty;
		private UIManager _uiManager;

		[SerializeField]
		private WearoutData _wearout;
		
		public string ComponentName => "WearoutComponent";
		
		private bool _readyForDestruction;

		/// <summary>
		/// Zero durability blocks use on top of the base conditions.
		/// </summary>
		public override bool CanBeUsed(IItemUser user, ITarget target) => base.CanBeUsed(user, target)
		                                                                  && _wearout.DurabilityLeft > 0;

		public override void Initialise()
		{
			base.Initialise();
			// Replaces the serialized wearout data; a property of another type makes the cast
			// throw.
			ApplyProperty(_owner.Definition.AdditionalData.GetProperty(ComponentName).CustomItemProperty);

			_uiManager = ServiceLocator.Active.Get<UIManager>();
			DurabilityChangedHandler = () => { };
			_wearout.OnChange += Wearout_OnChange;

			// An item loaded at or below the threshold shows its indicator without waiting for a
			// use.
			if (_wearout.DurabilityLeft <= _triggerOnRemainingUses)
			{
				_onIndicatorTrigger?.Invoke();
			}
		}

		private void Wearout_OnChange()
		{
			// Skipped when the item is in no slot.
			_owner.ContainingSlot?.AdditionalData.Add(ComponentName,_wearout);
		}

		public override bool PreUse(IItemUser user)
		{
			// With one point left this use is the final one, so the owner is marked broken before
			// the use proceeds; the use itself is still allowed.
			if (_wearout.DurabilityLeft <= 1)
			{
				_owner.MarkAsBroken();
			}
			return base.PreUse(user);
		}

		protected override void Use(IItemUser user, ITarget target)
		{
			base.Use(user, target);
			_readyForDestruction = true;
		}

		public override void PostUse()
		{
			base.PostUse();
			
			// A failed use costs no durability.
			if (!_owner.GetUseResult())
				return;

			_wearout.DurabilityLeft--;
			
			if(_wearout.DurabilityLeft <= 0)
			{
				_uiManager.OpenGameplayNotification(NOTIFICATION_TYPEID, _owner.Definition.Name + " has broken");
				_onItemBreak?.Invoke();
				// Clearing the slot removes the broken item from it.
				_owner.ContainingSlot.Clear();
			}
			else if(_wearout.DurabilityLeft == _triggerOnRemainingUses)
			{
				_uiManager.OpenGameplayNotification(NOTIFICATION_TYPEID, _owner.Definition.Name + " is about to break");
				_onNearBreaking?.Invoke();
				_onIndicatorTrigger?.Invoke();
			}
		}
		
		public ICustomItemProperty GetPropertyDefinition()
		{
			return _wearout;
		}

		public void ApplyProperty(ICustomItemProperty property)
		{
			_wearout = (WearoutData)property;
		}

		private void OnDestroy()
		{
			// Removes the handler added in Initialise.
			_wearout.OnChange -= Wearout_OnChange;
		}
	}
}
