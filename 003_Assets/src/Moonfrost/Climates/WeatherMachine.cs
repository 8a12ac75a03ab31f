/*
 * Drives the active weather for the loaded map and feeds its values to shaders and shared float
 * properties. Initialize subscribes to map loading, and each loaded map sets a climate. A climate
 * change tears down the old weather, applies a newly picked one at once and starts a copied
 * transition timer. Each timer firing picks the next weather, starts a coroutine that cross-fades
 * lighting, specular, wind and two cloud layers, and restarts the timer. A separate coroutine
 * pushes the dynamic wind position to shaders for the duration of each received wind message.
 */
using System;
using System.Collections;
using CALVAREN;
using CALVAREN.RandomChoice;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;
using static UnityEngine.Shader;
using static UnityEngine.Time;

namespace Moonfrost.Climates {
    public class WeatherMachine : MonoBehaviour, IGameService {
        [SerializeField, Tooltip("Fallback climate asset to be used on maps that don't have their own climate")]
        private Climate m_defaultClimate;
        /// <summary>
        /// Cloud scroll speed per unit of wind strength: a weather with wind strength 2 gives a
        /// _CloudSpeed of 0.3.
        /// </summary>
        private const float _cloudSpeed = 0.15f;
        [SerializeField, Tooltip("Global property modifier")] private FloatProperty m_lightingModifier;
        [SerializeField, Tooltip("Global property modifier")] private FloatProperty m_windStrengthModifier;
        [SerializeField, Tooltip("Global property modifier")] private FloatProperty m_specularModifier;
        [SerializeField] private DynamicWindProperty m_dynamicWindData;
        [SerializeField] private StringProperty m_dbgWeatherLabel;
        private Climate m_currentClimate;

        private Climate currentClimate {
            get => m_currentClimate;
            // Assigning the same climate does nothing; a different one runs OnClimateChanged
            // before being stored, so the handler gets old and new only through its parameters.
            set {
                if (m_currentClimate == value)
                    return;
                OnClimateChanged(m_currentClimate, value);
                m_currentClimate = value;
            }
        }

        public Weather CurrentWeather { get; private set; }
        public int WeatherZoomRef;
        [SerializeField] private Texture2D CloudsTexture;
        [SerializeField] private Texture2D RainEffectTexture;

        /// <summary>
        /// Weighted list returned with the last climate pick. When set, the next transition draws
        /// from it once and clears it, so picks alternate between the climate and this list.
        /// </summary>
        private WeightedWeatherListContainer m_nextWeatherChancesOverride;
        private Timer m_transitionTimer;
        private Coroutine m_dynamicWindRoutine;
        private Coroutine m_transitionRoutine;
        /// <summary>
        /// Weather being faded out, kept so that an interrupting climate change can disable it.
        /// </summary>
        private Weather m_transitionFromWeather;

        public string Name => gameObject.name;

        /// <summary>
        /// Publishes the cloud and rain textures globally, subscribes to map loading and dynamic
        /// wind messages, then reports success.
        /// </summary>
        public void Initialize(Action<bool> callback) {
            SetGlobalTexture("_Clouds", CloudsTexture);
            SetGlobalTexture("_RainEffect", RainEffectTexture);
            ServiceLocator.Active.Get<MapLoader>().OnMapLoaded += OnMapLoaded;
            m_dynamicWindData.OnValueChanged += OnDynamicWindValueChanged;
            callback?.Invoke(true);
        }

        private void OnMapLoaded(Map map) {
            // A map whose climate is unset falls back to the default climate.
            currentClimate = map.InfoMap.Climate ? map.InfoMap.Climate : m_defaultClimate;
        }

        private void OnClimateChanged(Climate from, Climate to) {
            // On the first map there is no previous climate and no timer yet, so the teardown is
            // skipped.
            if (from) {
                m_transitionTimer.Stop();
                if (m_transitionRoutine != null) {
                    StopCoroutine(m_transitionRoutine);
                    m_transitionRoutine = null;
                    // Mid-transition both the outgoing and the current weather are enabled; the
                    // check keeps the same weather from being disabled twice.
                    if (m_transitionFromWeather != CurrentWeather)
                        m_transitionFromWeather.Disable();
                }
                CurrentWeather.Disable();
            }

            Climate.WeatherSelectionData selectionData = to.ChooseWeather();
            CurrentWeather = selectionData.Weather;
            CurrentWeather.Enable();
            // A new climate's weather is applied at full strength with no fade, and the outgoing
            // cloud layer is cleared.
            CurrentWeather.SetStrength(1f);

            CurrentWeather.SetWindDirection(CurrentWeather.WindDirectionModifier);
            
            m_dbgWeatherLabel.Value = CurrentWeather.name;

            m_windStrengthModifier.Value = CurrentWeather.WindStrengthModifier;
            m_lightingModifier.Value = CurrentWeather.LightingModifier;
            m_specularModifier.Value = CurrentWeather.SpecularModifier;
            SetGlobalFloat("_CloudDensity", CurrentWeather.CloudDensity);
            SetGlobalFloat("_OutCloudDensity", 0f);
            SetGlobalVector("_WindDirection", CurrentWeather.WindDirectionModifier);
            SetGlobalFloat("_WindStrength", CurrentWeather.WindStrengthModifier);
            SetGlobalFloat("_RainIntensity", CurrentWeather.SpecularModifier);
            SetGlobalFloat("_CloudSpeed", CurrentWeather.WindStrengthModifier * (_cloudSpeed));
            SetGlobalFloat("_OutCloudSpeed", 0f);
            
            m_nextWeatherChancesOverride = selectionData.WeightedList;
            Debug.LogWarning($"[WeatherMachine] Enabled weather {CurrentWeather}");
            // The climate's trigger is copied so each climate change gets its own timer, which is
            // started here and restarted on each transition.
            m_transitionTimer = to.TransitionTrigger.GetCopy();
            m_transitionTimer.Start(OnTransitionTriggered);
        }

        private IEnumerator CoTransition
            (Weather from, Weather to) {
            if (from == to) {
                Debug.LogWarning("Transition cancelled, new and current weather states are the same");
                yield break;
            }

            // Duration is drawn between a fade-out picked from the old weather's range and a
            // fade-in picked from the new one's. For example, a fade-out of 2 s and a fade-in of 5
            // s give a duration from 2 to 5 s.
            float fadeOut = SeededRandom.GetRange(from.Transition.MinFadeOut, from.Transition.MaxFadeOut);
            float fadeIn = SeededRandom.GetRange(to.Transition.MinFadeIn, to.Transition.MaxFadeIn);
                
            float duration = SeededRandom.GetRange(Mathf.Min(fadeIn, fadeOut), Mathf.Max(fadeIn, fadeOut));
            float start = timeSinceLevelLoad;
            float elapsed = 0f;

            Debug.Log($"Transition from {from.name} to {to.name} in {duration}");
            
            to.Enable();
            
            m_dbgWeatherLabel.Value = from.name + "->" + to.name + " in " + duration.ToString("0.00") + "s";
                            
            // Incoming weather drives the main cloud layer and outgoing weather drives the Out
            // layer, so both scroll while they cross-fade.
            SetGlobalFloat("_CloudSpeed", to.WindStrengthModifier * (_cloudSpeed));
            SetGlobalFloat("_OutCloudSpeed", from.WindStrengthModifier * (_cloudSpeed));
            SetGlobalVector("_WindDirection", to.WindDirectionModifier);
            SetGlobalVector("_OutWindDirection", from.WindDirectionModifier);

            // The loop ends on level time, but the blend factor comes from summed deltaTime
            // starting at 0, so it may stop short of 1; the final values below are set explicitly.
            while (start + duration > timeSinceLevelLoad) {
                float lerpSpeed = elapsed / duration;
    
                m_lightingModifier.Value = Mathf.Lerp(from.LightingModifier, to.LightingModifier, lerpSpeed);
                m_specularModifier.Value = Mathf.Lerp(from.SpecularModifier, to.SpecularModifier, lerpSpeed);
                // The new cloud layer rises from 0 to its density while the old layer falls to 0.
                SetGlobalFloat("_CloudDensity", Mathf.Lerp(0f, to.CloudDensity, lerpSpeed));
                SetGlobalFloat("_OutCloudDensity", Mathf.Lerp(from.CloudDensity, 0f, lerpSpeed));
                // Rain intensity follows the blended specular value.
                SetGlobalFloat("_RainIntensity", m_specularModifier.Value);
                SetGlobalFloat("_WindStrength", Mathf.Lerp(from.WindStrengthModifier, to.WindStrengthModifier, lerpSpeed));
                    
                from.SetStrength(1 - lerpSpeed);
                to.SetStrength(lerpSpeed);
                                    
                elapsed += deltaTime;
                yield return null;
            }

            from.Disable();
            // Clearing the handle tells OnClimateChanged that no transition is running.
            m_transitionRoutine = null;
            
            m_dbgWeatherLabel.Value = CurrentWeather.name;
            to.SetStrength(1f);

            to.SetWindDirection(CurrentWeather.WindDirectionModifier);
            
            SetGlobalFloat("_CloudDensity", to.CloudDensity);
            SetGlobalFloat("_OutCloudDensity", 0f);
            SetGlobalVector("_WindDirection", to.WindDirectionModifier);
            SetGlobalFloat("_RainIntensity", to.SpecularModifier);
            SetGlobalFloat("_WindStrength", to.WindStrengthModifier);
        }

        private void OnTransitionTriggered(TimedEvent sourceEvent) {
            Weather newWeather;
            if (m_nextWeatherChancesOverride) {
                // The override list yields a weighted pick and is consumed after one use.
                newWeather = m_nextWeatherChancesOverride.WeatherPresets.RandomElementSmart("Climate").Option;
                m_nextWeatherChancesOverride = null;
            }
            else {
                Climate.WeatherSelectionData selectionData = currentClimate.ChooseWeather();
                newWeather = selectionData.Weather;
                m_nextWeatherChancesOverride = selectionData.WeightedList;
            }

            // The old and new weathers are passed to the coroutine before CurrentWeather is
            // replaced, so it fades between the right pair.
            m_transitionFromWeather = CurrentWeather;
            m_transitionRoutine = StartCoroutine(CoTransition(CurrentWeather, newWeather));
            CurrentWeather = newWeather;
            // The timer restarts as soon as a transition begins.
            m_transitionTimer.Start(OnTransitionTriggered);
        }

        private void OnDynamicWindValueChanged(DynamicWindMessage value) {
            // A new message replaces any wind effect still running.
            if (m_dynamicWindRoutine != null)
                StopCoroutine(m_dynamicWindRoutine);
            m_dynamicWindRoutine = StartCoroutine(CoDynamicWindReceiver());
        }

        private IEnumerator CoDynamicWindReceiver() {
            WaitForSeconds delay = new WaitForSeconds(0.1f);
            // Range and strength are read once; the source position is re-read on each pass, so a
            // moving source is followed.
            SetGlobalFloat("_DynamicWindRange", m_dynamicWindData.Value.Range);
            SetGlobalFloat("_DynamicWindStrength", m_dynamicWindData.Value.Strength);
            
            // Each pass waits 0.1 s and subtracts deltaTime plus 0.1 from the remaining time. A 1
            // s duration at 60 fps gives about nine passes.
            for (float time = m_dynamicWindData.Value.Duration; time > 0f; time -= deltaTime + 0.1f) {
                SetGlobalVector("_DynamicWindPos", m_dynamicWindData.Value.Source);
                yield return delay;
            }
            
            // Zero strength turns the dynamic wind off once the duration runs out.
            SetGlobalFloat("_DynamicWindStrength", 0f);
        }

        public void Destroy() {
        }
    }
}
