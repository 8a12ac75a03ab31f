/*
 * Loads the TrackingConfig asset from a fixed path through a SimpleConfigSODataLoader on first
 * request and caches it in this instance, so later calls on the same loader return the same
 * object.
 */
using Moonfrost.Data.DataLoading;

namespace Moonfrost.Tracking
{
    public class TrackingConfigLoader
    {
        private const string TRACKING_CONFIG_DEFAULT_PATH = "Moonfrost/TrackingConfig";

        private SimpleConfigSODataLoader<TrackingConfig> _loader;
        private TrackingConfig _trackingConfig;
        
        public TrackingConfigLoader()
        {
            _loader = new SimpleConfigSODataLoader<TrackingConfig>();
        }

        public TrackingConfig GetTrackingConfiguration()
        {
            if (_trackingConfig == null)
            {
                _trackingConfig = _loader.Get(TRACKING_CONFIG_DEFAULT_PATH);
            }

            return _trackingConfig;
        }
    }   
}
