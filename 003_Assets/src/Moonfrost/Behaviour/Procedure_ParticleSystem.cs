/*
 * Activates a list of particle system objects when triggered, either at once or after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.Behaviour
{
	public class ParticleSystemTrigger : StandaloneProcedure
	{
		[SerializeField] private List<ParticleSystem> m_particleSystems = new List<ParticleSystem>();
		[SerializeField] private float m_delayAfterTrigger = 0;

		public override void Trigger()
		{
			// A zero or negative delay activates immediately without starting a coroutine.
			if(m_delayAfterTrigger <= 0)
			{
				PlayParticleSystems();
				return;
			}
			StartCoroutine(CoDelay());
		}

		private IEnumerator CoDelay()
		{
			yield return new WaitForSeconds(m_delayAfterTrigger);
			PlayParticleSystems();
		}

		private void PlayParticleSystems()
		{
			// Activates each listed system's GameObject; an empty list does nothing.
			m_particleSystems.ForEach(x => x.gameObject.SetActive(true));
		}
	}
}
