using UnityEngine;

namespace Moonfrost.WorldMap
{
    /// <summary>A surface (floor or terrain) that plays its footstep effects when stepped onto.</summary>
    public interface ISurfaceEffectSpawner
    {
        /// <summary>
        /// Spawns the step effects at position and rotation; run marks a running step.
        /// </summary>
        void OnSteppedOnto(Vector3 position, Quaternion rotation, bool run);
    }
}
