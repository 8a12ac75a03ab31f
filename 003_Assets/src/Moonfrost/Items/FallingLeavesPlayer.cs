/*
 * Plays a falling-leaves particle effect at random intervals shaped by the current weather's wind.
 * A coroutine started in Start loops for as long as the GameObject exists. Before each cycle it
 * waits for a weather to be set and for any world simulation to finish.
 */
using System.Collections;
using Moonfrost.Climates;
using Moonfrost.Services;
using Moonfrost.VFX;
using UnityEngine;
using Random = CALVAREN.RandomChoice.SeededRandom;

namespace Moonfrost.Items
{
    public class FallingLeavesPlayer : MonoBehaviour
    {
        [SerializeField] private ParticleSystem m_particleSystem;
        [SerializeField] private float m_vfxDuration = 3;

        private WeatherMachine _weatherMachine;
        private WorldState _worldState;
    
        private void Start()
        {
            _weatherMachine = ServiceLocator.Active.Get<WeatherMachine>();
            _worldState = ServiceLocator.Active.Get<WorldState>();
        
            StartCoroutine(CoScheduleRustle());
        }

        IEnumerator CoScheduleRustle()
        {
            while (this.gameObject)
            {
                var rng = Random.GetNext();
            
                yield return new WaitUntil(() => _weatherMachine.CurrentWeather);

                var weather = _weatherMachine.CurrentWeather;
            
                while (_worldState.IsSimulationUnderway)
                {
                    yield return null;
                }

                var pause = 0f;
            
                // A draw above the wind strength means an idle cycle, so stronger wind makes
                // showing the leaves more likely. With m_vfxDuration 3 and a draw of 0.5, the idle
                // pause is 3 + 0.5 × 3 = 4.5 seconds.
                if (rng > weather.WindStrengthModifier)
                {
                    pause = m_vfxDuration + ( rng * m_vfxDuration );

                    // Counts the pause down by frame time, yielding one frame per step.
                    while ((pause -= Time.deltaTime) > 0)
                    {
                        yield return null;
                    }
                }
                else
                {
                    pause = ( rng * m_vfxDuration );

                    while ((pause -= Time.deltaTime) > 0)
                    {
                        yield return null;
                    }
                
                    m_particleSystem.gameObject.SetActive(true);

                    // The module is a handle to the particle system, so writing its x force
                    // changes the live effect; the push is the wind direction's x scaled by wind
                    // strength.
                    var pfx = m_particleSystem.forceOverLifetime;
                
                    pfx.x = weather.WindDirectionModifier.x * weather.WindStrengthModifier;

                    pause = Random.GetNext() * m_vfxDuration;
                
                    while ((pause -= Time.deltaTime) > 0)
                    {
                        yield return null;
                    }
                }
            }
        }
    }   
}
