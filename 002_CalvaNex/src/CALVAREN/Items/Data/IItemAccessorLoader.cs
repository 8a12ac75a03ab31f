/*
 * Asynchronous lookup of one item by its id, or of all items.
 */
using Cysharp.Threading.Tasks;

namespace CALVAREN.Items.Data
{
    public interface IItemAccessorLoader<T>
    {
        UniTask<T> GetItemAccessor(string itemId);
        UniTask<T[]> GetAllItems();
    }
}
