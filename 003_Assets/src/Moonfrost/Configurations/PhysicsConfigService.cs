/*
 * Game service that loads one PhysicsMaskLayers asset from the physics config path through a
 * SimpleConfigSODataLoader during Initialize and releases it through the same loader on Destroy;
 * MaskLayers stays null until Initialize has run.
 */
using Moonfrost.Data.DataLoading;
using Moonfrost.Services;

using UnityEngine;

namespace Moonfrost.Configurations
{
    public class PhysicsConfigService : IGameService
    {
        #region Interface Properties

        public string Name => "PhysicsConfigService";

        #endregion
        
        #region Variables
        private const string kPhysicsConfigPath = ConfigurationSystem.PHYSICS_DIR;

        private PhysicsMaskLayers _maskLayers;
        #endregion

        SimpleConfigSODataLoader<PhysicsMaskLayers> _physicsMaskLayersLoader;
        
        public PhysicsMaskLayers MaskLayers => _maskLayers;
        
        public void Initialize(System.Action<bool> callback)
        {
            _physicsMaskLayersLoader = new ();
            _maskLayers = _physicsMaskLayersLoader.Get(kPhysicsConfigPath);
            callback?.Invoke(true);
        }

        public void Destroy()
        {
            // Initialize must have run first, or the loader field is still null.
            _physicsMaskLayersLoader.Release(_maskLayers);
        }
    }
}
