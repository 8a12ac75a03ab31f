/*
 * Plays one Timeline cinematic at a time, tracked in the static _currentCinematic, and reports
 * start and end through the static OnCinematicActive event. While a cinematic is current, its
 * Update advances the director's graph by each frame's delta time. When the director stops, the
 * object deactivates the configured objects and clears the current slot so another cinematic can
 * start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace Moonfrost
{
    public class Cinematic : MonoBehaviour
    {
        [SerializeField]
        private bool _isRemoveUI = true;
        [SerializeField]
        private bool _isHideCharAndPet;
        [SerializeField]
        private PlayableDirector _timelineDirector;
        [SerializeField]
        private KeyCode _keyToStartInDebug;
        [SerializeField]
        private List<GameObject> _allObjToDeactivateWhenFinished;

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public static event Action<Cinematic, bool> OnCinematicActive = (Cinematic Cinematic, bool isActive_) => { };

        [field: SerializeField]
        public bool IsStopInputs { get; private set; }

        public static bool IsCinematicRunning { get { return _currentCinematic != null; } }

        /// <summary>
        /// Inputs are blocked only while a cinematic runs and that cinematic has IsStopInputs set.
        /// </summary>
        public static bool IsStopInput { get { return IsCinematicRunning && _currentCinematic.IsStopInputs; } }

        private bool _wasUIVisible = false;

        static Cinematic _currentCinematic = null;

        void Start()
        {
            // Subscribed in Start, so a director that stops before Start has run is not reported.
            _timelineDirector.stopped += OnCinematicEnds;
        }

        void Update()
        {
            if (_currentCinematic == this)
            {
                _timelineDirector.playableGraph.Evaluate(Time.deltaTime);
            }
        }

        void StartCinematic()
        {
            // A second cinematic is refused while one is current; the first must end through the
            // director's stopped event.
            if (_currentCinematic != null)
            {
                Debug.LogError($"[Cinematic] StartCinematic but already CurrentCinematic! CurrentCinematic: {_currentCinematic}");
                return;
            }
            Debug.Log($"[Cinematic] STARTED");
            _currentCinematic = this;
            _timelineDirector.Play();

            OnCinematicActive(this, true);
        }

        void OnCinematicEnds(PlayableDirector timelineEnded_)
        {
            Debug.Log($"[Cinematic] ENDED");
            _currentCinematic = null;
            _allObjToDeactivateWhenFinished.ForEach((obj) => obj.SetActive(false));

            OnCinematicActive(this, false);
        }
    }
}
