/*
 * Caching loader for items wrapped in DataSOWrapper assets. Single and range lookups turn ids into
 * Addressables keys through an AddressablesIDConverter built from the data path and template.
 * GetAll instead loads every asset carrying one label and caches it, then answers from the cache
 * until ClearCache resets the flag.
 */
using Moonfrost.Data.FormatLoaders;
using Moonfrost.Data.FormatWrappers;
using Moonfrost.Data.ResourceLoading;
using System;
using System.Collections.Generic;

namespace Moonfrost.Data.DataLoading
{
    public abstract class WrappedSODataLoader<TItem, TId> : CachedDataLoader<TItem, TId, DataSOWrapper<TItem>>
        where TItem : IIdentifiable<TId>, IOrderable
    {
        private AddressablesResourceLoader<string, DataSOWrapper<TItem>> m_labelResourceLoader = new AddressablesResourceLoader<string, DataSOWrapper<TItem>>();

        private string m_allDataLabel;
        private bool m_allFetched;

        /// <summary>
        /// simultaneousFetchLimit defaults to 20 post-processing tasks per batch in GetRangeAsync.
        /// </summary>
        public WrappedSODataLoader(string dataPath, string dataPathTemplate, string allDataLabel, int simultaneousFetchLimit = 20) : base(new DataSOWrapperFormatLoader<TItem, DataSOWrapper<TItem>>(), new AddressablesResourceLoader<TId, DataSOWrapper<TItem>>(new AddressablesIDConverter(dataPath, dataPathTemplate)), simultaneousFetchLimit)
        {
            m_allDataLabel = allDataLabel;
        }

        public TItem[] GetAll()
        {
            if (m_allFetched)
            {
                return GetAllCached();
            }
            else
            {
                List<TItem> list = new List<TItem>();
                foreach (var formattedItem in m_labelResourceLoader.LoadResourcesSync(m_allDataLabel))
                {
                    var item = ProcessItem(formattedItem);
                    item = PostProcessItem(item);
                    list.Add(item);
                }

                m_allFetched = true;

                // Only the first GetAll sorts by OrderIndex. For example, indices 3, 1, 2 come
                // back as 1, 2, 3 the first time, while later calls return GetAllCached in
                // whatever order the cache holds them.
                list.Sort(SortItemType);

                return list.ToArray();
            }
        }

        public override void ClearCache()
        {
            base.ClearCache();
            m_allFetched = false;
        }

        private int SortItemType(TItem left, TItem right)
        {
            return left.OrderIndex.CompareTo(right.OrderIndex);
        }
    }
}
