/*
 * Possible outcomes of checking whether an item can be sold.
 */
namespace Moonfrost
{
    public enum ItemSellValidationState
    {
        Valid,
        Invalid,
        NotEnoughQuantityToSellInInventory,
        NoSpaceInInventory
    }
}
