/*
 * Loads items by id through a resource loader, turns each raw resource into an item with a format
 * loader, and caches both so later lookups skip loading. Async calls first wait while fetching is
 * paused or while any requested id is already being fetched. They then mark their ids as in flight
 * and unmark them in finally blocks, even when loading fails. Range loads return cached items
 * first, followed by loaded ones, and post-process in batches capped by _simultaneousFetchLimit.
 * ClearCache hands every cached raw resource back to the resource loader.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Data.FormatLoaders;
using Moonfrost.Data.ResourceLoading;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.Data.DataLoading
{
    public class CachedDataLoader<TItem, TItemId, TFormat> : IDataLoader<TItem, TItemId>, IDisposable
        where TItem : IIdentifiable<TItemId>
    {
        private IFormatLoader<TItem, TFormat> _formatLoader;
        private IResourceLoader<TItemId, TFormat> _resourceLoader;

        /// <summary>
        /// Keyed by the Id the format loader reports on the item rather than by the requested id;
        /// only ProcessItem adds entries.
        /// </summary>
        private Dictionary<TItemId, CachedData> _cachedAssets;
        /// <summary>
        /// Ids with an async load in progress; async getters wait a frame at a time until their ids
        /// leave this set, so the same id is not fetched by two async calls at once.
        /// </summary>
        protected HashSet<TItemId> _assetsBeingFetched = new HashSet<TItemId>();

        /// <summary>
        /// Batch size for async post-processing in GetRangeAsync; a value of 0 or 1 makes each item
        /// be awaited on its own.
        /// </summary>
        protected int _simultaneousFetchLimit;

        /// <summary>
        /// While true, GetAsync and GetRangeAsync wait frame by frame before doing anything;
        /// nothing in this class sets it.
        /// </summary>
        protected bool _fetchingPaused;

        protected CachedDataLoader(IFormatLoader<TItem, TFormat> formatLoader, IResourceLoader<TItemId, TFormat> resourceLoader, int simultaneousFetchLimit)
        {
            _cachedAssets = new Dictionary<TItemId, CachedData>();
            _simultaneousFetchLimit = simultaneousFetchLimit;
            _formatLoader = formatLoader;
            _resourceLoader = resourceLoader;
        }

        public void Dispose()
        {
            ClearCache();
        }

        /// <summary>
        /// A cache hit returns at once; a miss loads synchronously and is cached through
        /// ProcessItem.
        /// </summary>
        public TItem Get(TItemId itemId)
        {
            if (itemId == null) { return default; }

            if (_cachedAssets.TryGetValue(itemId, out var cachedData))
            {
                return cachedData.Item;
            }

            var asset = _resourceLoader.LoadResourceSync(itemId);
            var item = ProcessItem(asset);
            // The cache keeps the item that ProcessItem stored, so if an override returns a
            // different object, later cache hits return the stored one.
            item = PostProcessItem(item);

            return item;
        }

        public async UniTask<TItem> GetAsync(TItemId itemId)
        {
            if (itemId == null) { return default; }

            // The cache is checked after waiting, so a caller held back by another call's fetch of
            // the same id gets that result from the cache.
            while (_fetchingPaused || _assetsBeingFetched.Contains(itemId)) { await UniTask.NextFrame(); }

            if (_cachedAssets.TryGetValue(itemId, out var cachedData))
            {
                return cachedData.Item;
            }

            // The id is marked before the first await and unmarked in finally, so a failed load
            // does not leave other callers waiting forever.
            _assetsBeingFetched.Add(itemId);
            TItem item;
            try
            {
                var asset = await _resourceLoader.LoadResourceAsync(itemId);
                item = ProcessItem(asset);
                item = await PostProcessItemAsync(item);
            }
            finally
            {
                _assetsBeingFetched.Remove(itemId);
            }

            return item;
        }

        public TItem[] GetRange(TItemId[] itemIdArray)
        {
            // Cached items come first, in request order, followed by loaded items in the order the
            // resource loader returns them, so the result order need not match itemIdArray.
            var itemList = GatherCachedItems(itemIdArray, out var leftoverIds);

            if (leftoverIds?.Length > 0)
            {
                var formattedItemArray = _resourceLoader.LoadResourcesSync(leftoverIds);
                foreach (var formattedItem in formattedItemArray)
                {
                    var item = ProcessItem(formattedItem);
                    item = PostProcessItem(item);
                    itemList.Add(item);
                }
            }

            return itemList.ToArray();
        }

        public async UniTask<TItem[]> GetRangeAsync(TItemId[] itemIdArray, Action<TItem> itemCallback = null)
        {
            // Waits until none of the requested ids is in flight; only the uncached ids are marked
            // afterwards.
            while (_fetchingPaused || CheckIfAnyItemBeingFetched(itemIdArray)) { await UniTask.NextFrame(); }

            // Cached items go to itemCallback directly, and loaded items reach it through this
            // wrapper as the resource loader delivers them.
            var rangeItemCallback = CreateRangeAsyncCallback(itemCallback);
            var itemList = GatherCachedItems(itemIdArray, out var leftoverIds);
            foreach (var item in itemList)
            {
                itemCallback?.Invoke(item);
            }

            if (leftoverIds?.Length > 0)
            {
                foreach (var itemId in leftoverIds)
                {
                    _assetsBeingFetched.Add(itemId);
                }

                try
                {
                    var formattedItemArray = await _resourceLoader.LoadResourcesAsync(leftoverIds, rangeItemCallback);
                    List<UniTask> postProcessTasks = new List<UniTask>();
                    int tasksLeft = 0;

                    for (int i = 0; i < formattedItemArray.Length; i++)
                    {
                        var formattedItem = formattedItemArray[i];
                        var item = ProcessItem(formattedItem);

                        // Each item is added to itemList when its post-processing finishes. With a
                        // limit of 20 and 45 leftover ids, the loop awaits after items 20 and 40,
                        // and the last 5 are awaited after the loop.
                        postProcessTasks.Add(PostProcessItemAsync(item).ContinueWith(x => itemList.Add(x)));

                        tasksLeft++;
                        if (tasksLeft >= _simultaneousFetchLimit)
                        {
                            await UniTask.WhenAll(postProcessTasks);
                            postProcessTasks.Clear();
                            tasksLeft = 0;
                        }
                    }

                    if(tasksLeft > 0)
                    {
                        await UniTask.WhenAll(postProcessTasks);
                    }
                }
                finally
                {
                    foreach (var itemId in leftoverIds)
                    {
                        _assetsBeingFetched.Remove(itemId);
                    }
                }
            }

            return itemList.ToArray();
        }

        /// <summary>
        /// Returns every cached item in dictionary order, including items cached by single-item
        /// lookups.
        /// </summary>
        public TItem[] GetAllCached()
        {
            var itemList = new List<TItem>();
            foreach (var cachedData in _cachedAssets.Values)
            {
                itemList.Add(cachedData.Item);
            }
            return itemList.ToArray();
        }

        /// <summary>
        /// Each cached raw resource is released before the dictionary is emptied; the null guard
        /// lets this run even if the cache was never created.
        /// </summary>
        public virtual void ClearCache()
        {
            if (_cachedAssets != null)
            {
                foreach (var cachedData in _cachedAssets.Values)
                {
                    _resourceLoader.ReleaseResource(cachedData.FormattedData);
                }

                _cachedAssets.Clear();
            }

            Debug.Log($"{this.GetType().Name}: Cache cleared");
        }

        /// <summary>
        /// Reads the raw resource and stores both forms under the item's own Id, overwriting the
        /// raw data of an existing entry; a null read caches nothing and is returned as it is.
        /// </summary>
        protected TItem ProcessItem(TFormat formattedItem)
        {
            var item = _formatLoader.Read(formattedItem);

            if (item != null)
            {
                if (!_cachedAssets.TryGetValue(item.Id, out var cachedData))
                {
                    cachedData = new CachedData();
                    _cachedAssets[item.Id] = cachedData;
                }

                cachedData.FormattedData = formattedItem;
                cachedData.Item = item;
            }

            return item;
        }

        protected virtual TItem PostProcessItem(TItem item)
        {
            return item;
        }

        protected virtual async UniTask<TItem> PostProcessItemAsync(TItem item)
        {
            return item;
        }

        /// <summary>
        /// Splits the requested ids into cached items and leftover ids, keeping request order in
        /// each; a repeated uncached id appears twice among the leftovers.
        /// </summary>
        private List<TItem> GatherCachedItems(TItemId[] itemIdArray, out TItemId[] leftoverIds)
        {
            List<TItemId> leftoverList = new List<TItemId>();
            List<TItem> itemList = new List<TItem>();
            foreach (var itemId in itemIdArray)
            {
                if (_cachedAssets.TryGetValue(itemId, out var entry))
                {
                    itemList.Add(entry.Item);
                }
                else
                {
                    leftoverList.Add(itemId);
                }
            }

            leftoverIds = leftoverList.ToArray();
            return itemList;
        }

        /// <summary>
        /// Returns null when there is no callback, so the resource loader gets no per-item hook.
        /// The callback's item comes from a separate Read of the raw data and is neither cached nor
        /// post-processed.
        /// </summary>
        private Action<TFormat> CreateRangeAsyncCallback(Action<TItem> itemCallback)
        {
            if (itemCallback == null) { return null; }

            return formattedItem =>
            {
                var item = _formatLoader.Read(formattedItem);
                itemCallback.Invoke(item);
            };
        }

        /// <summary>
        /// Returns true as soon as one requested id is found in _assetsBeingFetched.
        /// </summary>
        private bool CheckIfAnyItemBeingFetched(TItemId[] itemIdArray)
        {
            foreach (var itemId in itemIdArray)
            {
                if (_assetsBeingFetched.Contains(itemId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps the raw resource beside its item so ClearCache can release it.
        /// </summary>
        private class CachedData
        {
            public TFormat FormattedData;
            public TItem Item;
        }
    }
}
