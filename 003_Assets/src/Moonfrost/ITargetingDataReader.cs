using System;
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Items;
using UnityEngine;

namespace Moonfrost
{
	// What the player currently targets, and the command that using the equipped item on it would give.
	public interface ITargetingDataReader
	{
		event Action OnTargetChanged;
		event Action OnTargetValidated;

		/// <summary>
		/// Command has a setter on the reader, so holders of the reader interface can also replace
		/// it.
		/// </summary>
		Command Command { get; set; }

		/// <summary>
		/// Ground, use and interact targets are fetched separately and need not be the same object.
		/// </summary>
		ITarget GetGroundTarget();
		Vector3 GetPreciseGroundPosition();
		ITarget GetUseTarget();
		ITarget GetInteractTarget();
		Vector3 GetCharacterPosition();
		EquippableItem GetPlaceableItem();
		bool IsPlacementEnabled();
		bool ShouldHighlightOnUse();
	}
}
