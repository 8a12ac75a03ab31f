/*
 * Plays a configured sound effect through the AudioManager from the active service locator, either
 * as a one-shot or as a continuous sound that is started and later stopped by handle. Each entry
 * point logs a warning and does nothing when the manager cannot be found.
 */
using Moonfrost.Audio.Data;
using Moonfrost.Behaviour;
using Moonfrost.AudioSystem;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.Items.Components {
    public class AudioTrigger : StandaloneProcedure {
        [SerializeField] private AudioSFXConfigBase _sfxOptions;
        [SerializeField] private bool _playOnAwake;

        /// <summary>
        /// Handle from the last StartContinuous call, -1 before any; only the most recent handle is
        /// kept, so StopContinuous targets the latest continuous sound.
        /// </summary>
        private int _currentlyPlaying = -1;

        private void Awake() {
            if (_playOnAwake) {
                Trigger();
            }
        }

        public override void Trigger() {
            // A missing config is warned about here rather than passed to the manager.
            if (_sfxOptions == null) {
                Debug.LogWarning(
                    string.Format("Failed to choose an audio clip to play on {0}",
                        gameObject),
                    gameObject);
                return;
            }

            var audioManager = ServiceLocator.Active?.Get<AudioManager>();

            if (audioManager == null) {
                Debug.LogWarning("Audio manager not found", gameObject);
                return;
            }

            audioManager.PlaySFX(_sfxOptions, null);
        }

        public void StartContinuous() {
            var audioManager = ServiceLocator.Active?.Get<AudioManager>();

            if (audioManager == null) {
                Debug.LogWarning("Audio manager not found", gameObject);
                return;
            }

            _currentlyPlaying = audioManager.StartContinuousSFX(_sfxOptions, null);
        }

        public void StopContinuous() {
            var audioManager = ServiceLocator.Active?.Get<AudioManager>();

            if (audioManager == null) {
                Debug.LogWarning("Audio manager not found", gameObject);
                return;
            }

            audioManager.StopContinuousSFX(_currentlyPlaying);
        }
    }
}
