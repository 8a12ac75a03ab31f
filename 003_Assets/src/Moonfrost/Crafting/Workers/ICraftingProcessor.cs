/*
 * One asynchronous crafting operation that reports its outcome as a CraftResult.
 */
using Cysharp.Threading.Tasks;

namespace Moonfrost.Crafting.Workers
{
    public interface ICraftingProcessor
    {
        UniTask<CraftResult> TryProcess();
    }
}
