/*
 * Game service that loads the GraphicsConfig asset from a fixed path on Initialize. It keeps an
 * instantiated copy, which other code, BasePuppet included, reads through the GraphicsConfig
 * property.
 */
using Moonfrost.Data.DataLoading;
using Moonfrost.Graphics.Data;
using Moonfrost.Services;

namespace Moonfrost
{
    public class GraphicsConfigService : IGameService
    {
        public const string kGraphicsConfigPath = "Moonfrost/Configuration/Rendering/GraphicsConfig";

        GraphicsConfig                           _graphicsConfig;
        SimpleConfigSODataLoader<GraphicsConfig> _graphicsConfigLoader;
        
        public string Name => "GraphicsConfigService";

        public GraphicsConfig GraphicsConfig => _graphicsConfig;

        public void Initialize(System.Action<bool> callback)
        {
            _graphicsConfigLoader = new SimpleConfigSODataLoader<GraphicsConfig>();
            
            // Load graphics config
            var graphicsConfig = _graphicsConfigLoader.Get(kGraphicsConfigPath);
            // Instantiate makes a separate copy, so runtime edits go to that copy and not to the
            // object the loader returned.
            _graphicsConfig    = UnityEngine.Object.Instantiate(graphicsConfig);

            // Reports true every time, because Initialize has no failure branch.
            callback?.Invoke(true);
        }

        public void Destroy()
        {
            // Uses the loader created in Initialize, so Destroy must only run after Initialize.
            _graphicsConfigLoader.Release(_graphicsConfig);
        }
    }
}
