/*
 * Loads items without caching by fetching raw resources through an IResourceLoader and turning
 * each one into an item with an IFormatLoader. Single and range requests each have synchronous and
 * async forms, and the two loaders passed to the constructor do all the work. The async range call
 * can also report each item as its resource arrives.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Moonfrost
{
    using Data;
    using Data.DataLoading;
    using Data.FormatLoaders;
    using Data.ResourceLoading;

    public sealed class SimpleDataLoader<TItem, TItemId, TFormat> : IDataLoader<TItem, TItemId>
    {
        private IFormatLoader<TItem, TFormat> m_formatLoader;
        private IResourceLoader<TItemId, TFormat> m_resourceLoader;

        public SimpleDataLoader(IFormatLoader<TItem, TFormat> formatLoader, IResourceLoader<TItemId, TFormat> resourceLoader)
        {
            m_formatLoader = formatLoader;
            m_resourceLoader = resourceLoader;
        }

        public TItem Get(TItemId itemId)
        {
            var formattedItem = m_resourceLoader.LoadResourceSync(itemId);
            return ProcessItem(formattedItem);
        }

        public async UniTask<TItem> GetAsync(TItemId itemId)
        {
            var formattedItem = await m_resourceLoader.LoadResourceAsync(itemId);
            return ProcessItem(formattedItem);
        }

        /// <summary>
        /// Items come back in the order the resource loader enumerates them.
        /// </summary>
        public TItem[] GetRange(TItemId[] itemIdArray)
        {
            var itemList = new List<TItem>();
            foreach (var formattedItem in m_resourceLoader.LoadResourcesSync(itemIdArray))
            {
                TItem item = ProcessItem(formattedItem);
                itemList.Add(item);
            }
            return itemList.ToArray();
        }

        public async UniTask<TItem[]> GetRangeAsync(TItemId[] itemIdArray, Action<TItem> itemCallback = null)
        {
            // Null when no callback is given, so the resource loader receives no per-resource
            // callback.
            Action<TFormat> rangeAsyncCallback = CreateRangeAsyncCallback(itemCallback);
            var itemList = new List<TItem>();
            var formattedItemArray = await m_resourceLoader.LoadResourcesAsync(itemIdArray, rangeAsyncCallback);
            foreach (var formattedItem in formattedItemArray)
            {
                // When a callback was supplied, each resource is read once for the callback and
                // again here for the returned array.
                TItem item = ProcessItem(formattedItem);
                itemList.Add(item);
            }
            return itemList.ToArray();
        }

        private TItem ProcessItem(TFormat formattedItem)
        {
            return m_formatLoader.Read(formattedItem);
        }

        private Action<TFormat> CreateRangeAsyncCallback(Action<TItem> itemCallback)
        {
            if (itemCallback != null)
            {
                // Converts each raw resource before handing it on, so the caller's callback
                // receives finished items rather than raw formats.
                return (TFormat formattedItem) =>
                {
                    var item = m_formatLoader.Read(formattedItem);
                    itemCallback(item);
                };
            }
            else
            {
                return null;
            }
        }
    }
}
