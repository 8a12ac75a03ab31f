/*
 * Loads items by id, one at a time or from an array, each in a blocking and a UniTask form.
 */
using System;
using Cysharp.Threading.Tasks;

namespace Moonfrost.Data.DataLoading
{
    public interface IDataLoader<TItem, TItemId>
    {
        TItem Get(TItemId itemId);

        UniTask<TItem> GetAsync(TItemId itemId);

        TItem[] GetRange(TItemId[] itemIdArray);

        UniTask<TItem[]> GetRangeAsync(TItemId[] itemIdArray, Action<TItem> itemCallback = null);
    }
}
