/*
 * Holds the resource path constant used to load the physics layer configuration.
 */
using UnityEngine;

namespace Moonfrost.Configurations
{
    public class ConfigurationSystem
    {
        #region Config
        public const string PHYSICS_DIR = "Moonfrost/Physics/PhysicalLayerConfig";
        #endregion
    }
}
