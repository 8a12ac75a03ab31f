/*
 * Outcomes of checking a claim: valid, no inventory space, or unfinished.
 */
namespace Moonfrost.Crafting.Workers.Validators
{
    public enum CraftClaimValidationState
    {
        Valid,
        NoSpaceInInventory,
        NotCompleteYet
    }
}
