/*
 * Status values for a crafting recipe button; UICraftingVariantsButton.Setup gives every value
 * except Ready its own overlay.
 */
namespace Moonfrost.UI.Crafting.Components
{
	public enum UICraftingRecipeButtonStatus
	{
		Ready,
		Locked,
		Unavailable,
		InProgress,
		Claimable
	}
}
