/*
 * Switches the ambient low-pass filter on while a player-layer collider is inside this object's
 * trigger and off when it leaves. Start loads the layer masks from configuration, and both trigger
 * callbacks rely on that having run first.
 */
using Moonfrost.Configurations;
using Moonfrost.Data.DataLoading;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.AudioSystem
{
    public class AmbientLowPassFilterTrigger : MonoBehaviour
    {
        private PhysicsMaskLayers _physicsMaskLayers;
    
        private void Start()
        {
            _physicsMaskLayers = new SimpleConfigSODataLoader<PhysicsMaskLayers>().Get("Moonfrost/Physics/PhysicalLayerConfig");
        }

        private void OnTriggerEnter(Collider other)
        {
            // Tests the collider's layer bit against the player mask; a collider on layer 8 checks
            // bit 1 << 8 = 256.
            if (((int)_physicsMaskLayers.maskPlayer & (1 << other.gameObject.layer)) != 0)
            {
                SetLowPassFilter(true);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (((int)_physicsMaskLayers.maskPlayer & (1 << other.gameObject.layer)) != 0)
            {
                SetLowPassFilter(false);
            }
        }
    
        private void SetLowPassFilter(bool lowPassFilterEnabled)
        {
            var audioManager = ServiceLocator.Active.Get<AudioManager>();

            // Does nothing when no audio manager or ambient player is registered.
            if (audioManager != null && audioManager.Ambient != null)
            {
                audioManager.Ambient.SetAllAmbientLowPassFilter(lowPassFilterEnabled);
            }
        }
    }   
}
