/*
 * Loads every item of one kind, either blocking or as a UniTask.
 */
using Cysharp.Threading.Tasks;

namespace Moonfrost.Data.DataLoading
{
    public interface ICollectionDataLoader<TItem>
    {
        TItem[] GetAll();

        UniTask<TItem[]> GetAllAsync();
    }
}
