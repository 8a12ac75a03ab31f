/*
 * Names the states a crafting site can report: Inactive, Active or Finished.
 */
namespace Moonfrost.Crafting.ItemComponents
{
	public enum CraftingSiteStatusEnum
	{
		Inactive,
		Active,
		Finished
	}
}
