/*
 * Outcomes of CraftStartValidator's checks: Valid or one failure reason.
 */
namespace Moonfrost.Crafting.Workers.Validators
{
    public enum CraftStartValidationState
    {
        Valid,
        UnlockingConditionUnmet,
        CraftingSiteBusy,
        InsuficientInput,
        NoSpaceInInventory
    }
}
