/*
 * Carries the delays and the optional damage source used when an item is destroyed.
 */
using UnityEngine;

namespace Moonfrost.Items.Data
{

    public struct DestructionParameters
    {
        public float DestructionDelay { get; private set; }
        public float ComponentOnDestroyDelay { get; private set; }
        public DamageDealer DamageDealer { get; private set; }
        /// <summary>
        /// True when no damage dealer is given, or when the application is not in play mode.
        /// </summary>
        public bool IsEventDriven => DamageDealer == null || !Application.isPlaying;

        public DestructionParameters(float destructionDelay = 0, float componentDestroyDelay = 0, DamageDealer damageDealer = null)
        {
	        DestructionDelay = destructionDelay;
	        // The component delay is capped at the destruction delay, so (2, 5) and (5, 2) both
	        // give 2.
	        ComponentOnDestroyDelay = Mathf.Min(componentDestroyDelay, destructionDelay);
	        DamageDealer = damageDealer;
        }
    }

}
