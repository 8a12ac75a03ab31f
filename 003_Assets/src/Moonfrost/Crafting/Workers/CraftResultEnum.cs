/*
 * Result codes a crafting processor can return; the processors here use only Success and Fail.
 */
namespace Moonfrost.Crafting.Workers
{
    public enum CraftResultEnum
    {
        Success,
        Fail,
        CraftingAlreadyComplete
    }
}
