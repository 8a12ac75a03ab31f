/*
 * Opens a door while creatures or the player stand in its trigger and closes it when they have all
 * left. A counter tracks how many qualifying colliders are inside. Each enter or exit updates the
 * counter, swaps which colliders and renderers are active and raises OnDoorStateChanged with the
 * new state.
 */
using Moonfrost.Configurations;
using Moonfrost.Services;
using Moonfrost.Tools;
using UnityEngine;

namespace Moonfrost.Items
{
    public class DoorOpenTrigger: MonoBehaviour
    {
        [SerializeField] private Collider[] _openDoorColliders;
        [SerializeField] private Collider[] _closedDoorColliders;
        [SerializeField] private MeshRenderer[] _openDoorMeshRenderers;
        [SerializeField] private MeshRenderer[] _closedDoorMeshRenderers;
    
        /// <summary>
        /// Count of qualifying colliders currently inside; it never goes below zero.
        /// </summary>
        private int _entityCount = 0;

        public event System.Action<bool> OnDoorStateChanged;

        /// <summary>
        /// The open and closed sets always receive opposite values.
        /// </summary>
        public void SetDoorState(bool open)
        {
            SetCollidersEnabled(_openDoorColliders, open);
            SetCollidersEnabled(_closedDoorColliders, !open);
        
            SetRendererEnabled(_openDoorMeshRenderers, open);
            SetRendererEnabled(_closedDoorMeshRenderers, !open);
        }

        private void OnTriggerEnter(Collider other)
        {
            var maskLayers = ServiceLocator.Active.Get<PhysicsConfigService>().MaskLayers;
        
            if (maskLayers.maskCreatures.Contains(other.gameObject.layer) ||
                maskLayers.maskPlayer.Contains(other.gameObject.layer))
            {
                _entityCount++;
            
                var open = _entityCount > 0;
            
                SetDoorState(open);
                OnDoorStateChanged?.Invoke(open);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var maskLayers = ServiceLocator.Active.Get<PhysicsConfigService>().MaskLayers;

            if (maskLayers.maskCreatures.Contains(other.gameObject.layer) ||
                maskLayers.maskPlayer.Contains(other.gameObject.layer))
            {
                // Clamped at zero so an exit without a matching enter cannot leave the count
                // negative. Example: two entities enter (count 2), one leaves (count 1, still
                // open), then the other leaves (count 0, closed).
                _entityCount = Mathf.Max(_entityCount - 1, 0);
            
                var open = _entityCount > 0;

                SetDoorState(_entityCount > 0);
                // The event fires on every qualifying exit, even when the door's state is
                // unchanged.
                OnDoorStateChanged?.Invoke(open);
            }
        }
    
        private void SetCollidersEnabled(Collider[] colliderArray, bool enabled)
        {
            // Unassigned arrays are skipped rather than throwing.
            if (colliderArray == null)
            {
                return;
            }
        
            foreach (Collider col in colliderArray)
            {
                col.enabled = enabled;
            }
        }
    
        private void SetRendererEnabled(MeshRenderer[] rendererArray, bool enabled)
        {
            if (rendererArray == null)
            {
                return;
            }
        
            foreach (MeshRenderer r in rendererArray)
            {
                r.enabled = enabled;
            }
        }
    }   
}
