/*
 * Bundles a command, a placeable equippable item and a pointer target holder.
 */
using Moonfrost.Character;
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Items;

namespace Moonfrost
{
	public struct TargetingData
	{
		public Command Command;
		public EquippableItem PlaceableItem;
		public PointerTargetHolder TargetHolder;
	}
}
