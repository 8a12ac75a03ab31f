/*
 * Outcomes of checking whether a craft can be cancelled.
 */
namespace Moonfrost.Crafting.Workers.Validators
{
    public enum CraftCancelValidationState
    {
        Valid,
        NoSpaceInInventory
    }
}
