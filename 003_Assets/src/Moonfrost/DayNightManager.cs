/*
 * Game service that tracks whether the world clock is at night and raises OnNightTimeChange when
 * that flips. Initialize must run first: it takes WorldState from the active ServiceLocator, sets
 * the starting state without firing the event, and hands itself to the audio background. Until
 * then Update does nothing. Afterwards Update polls WorldState's normalised time each frame and
 * fires the event only when the state changes.
 */
using System;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.Rendering;

namespace Moonfrost
{
    public class DayNightManager : MonoBehaviour, IGameService
    {
        [SerializeField] private VolumeProfile _volumeProfile;
        [SerializeField, Range(0f, 1f)] private float _nightStart = 0.75f;
        [SerializeField, Range(0f, 1f)] private float _nightEnd = 0.25f;

        private WorldState _worldState;

        public event Action<bool> OnNightTimeChange = (isNightTime) => { };

        public bool IsNightTime { get; private set; }
        public VolumeProfile VolumeProfile => _volumeProfile;

        public void Initialize(Action<bool> callback)
        {
            _worldState = ServiceLocator.Active.Get<WorldState>();
            IsNightTime = IsNight(_worldState.TimeNormalised);
            ServiceLocator.Active.Get<Moonfrost.AudioSystem.AudioManager>()?.Background?.SetDayNightManager(this);
            callback?.Invoke(true);
        }

        void IGameService.Destroy()
        {
            Destroy(gameObject);
        }

        private void Update()
        {
            if (_worldState == null)
            {
                return;
            }

            bool isNightTime = IsNight(_worldState.TimeNormalised);
            if (isNightTime != IsNightTime)
            {
                IsNightTime = isNightTime;
                OnNightTimeChange.Invoke(isNightTime);
            }
        }

        private bool IsNight(float timeNormalised)
        {
            // Night wraps past midnight: with the defaults 0.75 and 0.25, times 0.9 and 0.1 are
            // night and 0.5 is day.
            return timeNormalised >= _nightStart || timeNormalised < _nightEnd;
        }
    }
}
