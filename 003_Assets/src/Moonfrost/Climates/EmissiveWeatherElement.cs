/*
 * Makes a particle weather effect track the camera and respond to weather strength, wind and zoom.
 * Start looks up the coroutine manager and camera, sizes the wind particle shapes for the current
 * zoom, and moves the effect onto the camera. It then runs a follow loop on the shared manager
 * that copies the camera position every frame until destroyed. Strength scales the emission of the
 * main particle system. Wind sets the horizontal force on the wind systems, scaled by the current
 * weather's wind modifier.
 */
using UnityEngine;
using Moonfrost.Services;

namespace Moonfrost.Climates
{
    public class EmissiveWeatherElement : WeatherElement
    {
        [SerializeField] private ParticleSystem m_instance;
        [SerializeField] private float m_emissionRateMultiplier = 1;
        [SerializeField] private ParticleSystem[] _particleSystemsForWind;
        /// <summary>
        /// Indexed by zoom level, so it needs an entry for every zoom index passed to
        /// WeatherScaleZoom.
        /// </summary>
        [SerializeField] private float[] _particleEffectXScale;

        private bool _followCamera;
        private Coroutine _cameraFollowCoroutine;
        private CoroutineManager _coroutineManager;
        private Transform _camera;
        private WeatherMachine _weatherMachine_service;

        /// <summary>
        /// Looked up on first use and then cached.
        /// </summary>
        private WeatherMachine weatherMachine
        {
            get
            {
                if (_weatherMachine_service == null)
                {
                    _weatherMachine_service = ServiceLocator.Active.Get<WeatherMachine>();
                }

                return _weatherMachine_service;
            }
        }

        private void Start()
        {
            _coroutineManager = ServiceLocator.Active.Get<CoroutineManager>();
            _camera = ServiceLocator.Active.Get<CameraService.CameraSystem>().GetCameraTransform();

            // Runs before the first follow step so the effect starts with the right width.
            WeatherScaleZoom(weatherMachine.WeatherZoomRef); // Adjust to the current zoom
            transform.localPosition = _camera.position;
            StartCameraFollow();
        }

        public override void SetStrength(float value)
        {
            // Particle module structs write through to their system, so setting the local copy
            // changes the emitter.
            var emission = m_instance.emission;
            // For example, a multiplier of 1.5 at strength 0.4 gives a rate multiplier of 0.6.
            emission.rateOverTimeMultiplier = m_emissionRateMultiplier * value;
        }

        public override void SetWindDirection(Vector2 value)
        {
            foreach (var engine in _particleSystemsForWind)
            {
                var forceOverLifetime = engine.forceOverLifetime;
                // Only the x component is used; for example, wind x 0.5 with modifier 4 gives a
                // force of 2.
                forceOverLifetime.x = value.x * weatherMachine.CurrentWeather.WindStrengthModifier;
            }
        }

        public override void WeatherScaleZoom(int m_zoomLevel)
        {
            foreach (var engine in _particleSystemsForWind)
            {
                var shape = engine.shape;
                // Keeps y and z and replaces only the width; with scales {10, 20, 40} and zoom 1,
                // the width becomes 20.
                shape.scale = new Vector3(_particleEffectXScale[m_zoomLevel], shape.scale.y, shape.scale.z);
            }
        }

        private void StartCameraFollow()
        {
            _followCamera = true;
            // The coroutine runs on the manager, not on this component, so destroying this object
            // does not stop it.
            _cameraFollowCoroutine = _coroutineManager.StartCoroutine(Follow());
        }

        private void OnDestroy()
        {
            _followCamera = false;
            // Stops the loop on the manager, which would otherwise keep running against a
            // destroyed transform.
            _coroutineManager.StopCoroutine(_cameraFollowCoroutine);
        }

        public override void Disable()
        {
            Destroy(m_instance.gameObject);
        }

        System.Collections.IEnumerator Follow()
        {
            while (_followCamera)
            {
                // Waiting for the frame end lets the camera finish moving before its position is
                // copied.
                yield return new WaitForEndOfFrame();
                transform.localPosition = _camera.position;
            }
        }
    }
}
