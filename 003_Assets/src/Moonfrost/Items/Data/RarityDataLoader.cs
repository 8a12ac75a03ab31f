/*
 * Loads the rarity config from a fixed path on the first request and caches it for later calls.
 */
using UnityEngine;

using Moonfrost.Data.DataLoading;

namespace Moonfrost.Items.Data
{
    public class RarityConfigLoader
    {
        private const string kRarityDefaultPath = "Moonfrost/RarityConfig";

        private SimpleConfigSODataLoader<RarityConfig> m_loader;
        private RarityConfig m_rarityConfig;

        public RarityConfigLoader()
        {
            m_loader = new SimpleConfigSODataLoader<RarityConfig>();
        }

        public RarityConfig GetRarityConfig()
        {
	        // Only a result that is not null is cached, so a failed load is retried on the next
	        // call.
	        if (m_rarityConfig == null)
	        {
		        m_rarityConfig = m_loader.Get(kRarityDefaultPath);
	        }

	        return m_rarityConfig;
        }
    }
}
