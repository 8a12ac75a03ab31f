/*
 * Loads every ScriptableObject of one type from Addressables, either one at a time by id through
 * the cached base loader or all at once through a shared label, and returns the full set sorted by
 * order index and then id. GetAll and GetAllAsync each load the label group, run every asset
 * through the base ProcessItem and then PostProcessItem, and set m_allFetched so later calls read
 * from GetAllCached. The async path waits until the base loader has no fetch in flight and holds
 * the shared _fetchingPaused flag while it runs. ClearCache resets the flag so the next call
 * reloads the label.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Moonfrost
{
    using Data;
    using Data.FormatLoaders;
    using Data.DataLoading;
    using Data.ResourceLoading;

    public abstract class AddressablesSODataLoader<TItem, TId> : CachedDataLoader<TItem, TId, UnityEngine.ScriptableObject>, ICollectionDataLoader<TItem> where TItem : UnityEngine.ScriptableObject, IIdentifiable<TId> where TId : IComparable<TId>
    {

        #region private backing fields
        /// <summary>
        /// Keys on this loader are Addressables labels rather than item ids, so it is built without
        /// the id converter the base loader uses.
        /// </summary>
        AddressablesResourceLoader<string, UnityEngine.ScriptableObject> m_labelResourceLoader;
        string m_allDataLabel;
        /// <summary>
        /// Set after a full label load and reset only by ClearCache.
        /// </summary>
        bool m_allFetched;

        /// <summary>
        /// Single-item loads go through the base resource loader, whose converter turns an id into
        /// an address from dataPath and dataPathTemplate; simultaneousFetchLimit also sets the
        /// batch size in GetAllAsync.
        /// </summary>
        protected AddressablesSODataLoader(string dataPath, string dataPathTemplate, string allDataLabel, int simultaneousFetchLimit = 20) : base(new ScriptableObjectFormatLoader<TItem>(), new AddressablesResourceLoader<TId, UnityEngine.ScriptableObject>(new AddressablesIDConverter(dataPath, dataPathTemplate)), simultaneousFetchLimit)
        {
            m_labelResourceLoader = new AddressablesResourceLoader<string, UnityEngine.ScriptableObject>();
            m_allDataLabel = allDataLabel;
        }
        #endregion

        public TItem[] GetAll()
        {
            if (m_allFetched)
            {
                return GetAllCached();
            }
            else
            {
                var items = new List<TItem>();
                // The synchronous path neither waits for nor sets _fetchingPaused, and runs the
                // synchronous PostProcessItem rather than the async one.
                foreach (var data in m_labelResourceLoader.LoadResourcesSync(m_allDataLabel))
                {
                    TItem item = ProcessItem(data);
                    item = PostProcessItem(item);
                    items.Add(item);
                }
                m_allFetched = true;
                items.Sort(SortItemType);
                return items.ToArray();
            }
        }

        public async UniTask<TItem[]> GetAllAsync()
        {
            // Waits frame by frame until the base loader has no assets in flight and no other
            // GetAllAsync holds the pause flag, so a full load never overlaps another fetch.
            while (_fetchingPaused || _assetsBeingFetched.Count > 0)
                await UniTask.NextFrame();

            if (m_allFetched)
            {
                return GetAllCached();
            }
            else
            {
                // Raised before the first await so a concurrent GetAllAsync parks in the loop
                // above; the finally block lowers it even if loading or post-processing throws.
                _fetchingPaused = true;
                try
                {
                var itemList = new List<TItem>();
                var formattedItemArray = await m_labelResourceLoader.LoadResourcesAsync(m_allDataLabel);
                var postProcessTasks = new UniTask[_simultaneousFetchLimit];
                var taskCount = 0;
                for (int index = 0; index < formattedItemArray.Length; index++)
                {
                    UnityEngine.ScriptableObject formattedItem = formattedItemArray[index];
                    TItem item = ProcessItem(formattedItem);
                    // Tasks run in batches of _simultaneousFetchLimit: with the default 20, items
                    // 0 to 19 fill slots 0 to 19, the batch is awaited and cleared, and item 20
                    // starts again at slot 0.
                    var slotIndex = index % _simultaneousFetchLimit;
                    // Items are appended when their post-processing finishes, so the list order
                    // depends on completion order until the sort below.
                    postProcessTasks[slotIndex] = PostProcessItemAsync(item).ContinueWith((item) => itemList.Add(item));
                    taskCount++;
                    if (taskCount >= _simultaneousFetchLimit)
                    {
                        await UniTask.WhenAll(postProcessTasks);
                        // Cleared slots hold default UniTask values, which count as already
                        // complete, so the final WhenAll only waits on the slots filled by a
                        // partial last batch.
                        Array.Clear(postProcessTasks, 0, postProcessTasks.Length);
                        taskCount = 0;
                    }
                }
                await UniTask.WhenAll(postProcessTasks);
                m_allFetched = true;
                itemList.Sort(SortItemType);
                return itemList.ToArray();
                }
                finally
                {
                    _fetchingPaused = false;
                }
            }
        }

        public override void ClearCache()
        {
            base.ClearCache();
            m_allFetched = false;
        }

        /// <summary>
        /// Items that both implement IOrderable compare by OrderIndex first, so OrderIndex 2 sorts
        /// before 5 whatever their ids; equal indexes, or any pair where either item is not
        /// IOrderable, fall back to comparing Id.
        /// </summary>
        private int SortItemType(TItem left, TItem right)
        {
            if (left is IOrderable leftOrderable && right is IOrderable rightOrderable)
            {
                int orderComparison = leftOrderable.OrderIndex.CompareTo(rightOrderable.OrderIndex);
                if (orderComparison != 0)
                    return orderComparison;
            }
            return left.Id.CompareTo(right.Id);
        }
    }
}
