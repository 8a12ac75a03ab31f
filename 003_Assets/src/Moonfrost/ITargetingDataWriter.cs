/*
 * Adds setters for the current target and placeable item to the targeting reader.
 */
using Moonfrost.Character;
using Moonfrost.Items;

namespace Moonfrost
{
	public interface ITargetingDataWriter : ITargetingDataReader
	{
		void SetTarget(PointerTargetHolder target);

		void SetPlaceableItem(EquippableItem item);
	}
}
