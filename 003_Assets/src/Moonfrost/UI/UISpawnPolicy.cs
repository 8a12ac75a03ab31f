/*
 * Four named modes for how a UI screen spawns among others.
 */
namespace Moonfrost.UI
{
    public enum UISpawnPolicy
    {
        Additive,
        Exclusive,
        ExclusiveInclDetached,
        Detached
    }
}
