/*
 * Plays looping ambient sounds on named tracks and fades the ambient mixer's low-pass and
 * high-pass cutoffs. Each track is an AudioSource made on first use under one "AmbientAudio"
 * object, parented to the audio config and routed to the config's ambient mixer group. The play,
 * status and volume calls all reach their source through GetTrack. The two filter calls start an
 * unawaited FadeCutoff, which moves an exposed mixer parameter toward its target frame by frame.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Moonfrost.AudioSystem
{
    public class AmbientAudioManager
    {
        /// <summary>
        /// These must match parameters exposed on the ambient mixer. Otherwise GetFloat fails and
        /// SetFloat has no effect.
        /// </summary>
        private const string kMixerLowPassCutoff = "AmbientLowPassCutoff";
        private const string kMixerHighPassCutoff = "AmbientHighPassCutoff";
        /// <summary>
        /// Open values at which the low-pass and high-pass filters pass almost everything. Each
        /// also serves as the fade's start when the mixer cannot report its current value.
        /// </summary>
        private const float kLowPassOpenCutoff = 22000f;
        private const float kHighPassOpenCutoff = 10f;

        private readonly AudioConfig _audioConfig;
        private readonly GameObject _tracksRoot;
        private readonly Dictionary<string, AudioSource> _tracks = new Dictionary<string, AudioSource>();

        public AmbientAudioManager(AudioConfig audioConfig)
        {
            _audioConfig = audioConfig;
            _tracksRoot = new GameObject("AmbientAudio");
            _tracksRoot.transform.SetParent(audioConfig.transform);
        }

        public void PlayOnAmbientTrack(string track, AudioClip clip)
        {
            // A null or empty name is ignored; any other new name creates a track.
            if (string.IsNullOrEmpty(track))
            {
                return;
            }

            AudioSource source = GetTrack(track);
            // Replacing the clip and calling Play restarts the track from the beginning of the new
            // clip.
            source.clip = clip;
            source.Play();
        }

        public void SetAmbientTrackStatus(string track, bool playing)
        {
            if (string.IsNullOrEmpty(track))
            {
                return;
            }

            AudioSource source = GetTrack(track);
            if (playing)
            {
                source.Play();
            }
            else
            {
                source.Stop();
            }
        }

        public void SetAmbientTrackVolume(string track, float volume)
        {
            if (string.IsNullOrEmpty(track))
            {
                return;
            }

            // The volume is clamped into 0..1, so 1.4 becomes 1 and -0.2 becomes 0.
            GetTrack(track).volume = Mathf.Clamp01(volume);
        }

        public void SetAllAmbientLowPassFilter(bool filterEnabled)
        {
            if (!_audioConfig.TriggerLowPassFilter)
            {
                return;
            }

            // Enabling fades toward the configured cutoff and disabling fades back to the open
            // value. Each direction uses its own curve.
            float target = filterEnabled ? _audioConfig.LowPassFilterCutoff : kLowPassOpenCutoff;
            AnimationCurve curve = filterEnabled ? _audioConfig.LowPassFilterCutoffEnableCurve : _audioConfig.LowPassFilterCutoffDisableCurve;
            // Forget starts the fade and returns at once; the fade then runs over the following
            // frames.
            FadeCutoff(kMixerLowPassCutoff, kLowPassOpenCutoff, target, _audioConfig.LowPassFilterCutoffDuration, curve).Forget();
        }

        public void SetAllAmbientHighPassFilter(bool filterEnabled)
        {
            if (!_audioConfig.TriggerHighPassFilter)
            {
                return;
            }

            float target = filterEnabled ? _audioConfig.HighPassFilterCutoff : kHighPassOpenCutoff;
            AnimationCurve curve = filterEnabled ? _audioConfig.HighPassFilterCutoffEnableCurve : _audioConfig.HighPassFilterCutoffDisableCurve;
            FadeCutoff(kMixerHighPassCutoff, kHighPassOpenCutoff, target, _audioConfig.HighPassFilterCutoffDuration, curve).Forget();
        }

        private AudioSource GetTrack(string track)
        {
            // Tracks are created lazily and kept by name. Looping makes an ambient sound repeat,
            // and playOnAwake off keeps a new track silent until Play.
            if (!_tracks.TryGetValue(track, out AudioSource source))
            {
                var trackObject = new GameObject(track);
                trackObject.transform.SetParent(_tracksRoot.transform);
                source = trackObject.AddComponent<AudioSource>();
                source.loop = true;
                source.playOnAwake = false;
                source.outputAudioMixerGroup = _audioConfig.AmbientMixerGroup;
                _tracks[track] = source;
            }
            return source;
        }

        private async UniTaskVoid FadeCutoff(string parameter, float defaultValue, float target, float duration, AnimationCurve curve)
        {
            // Without an ambient mixer group there is no mixer to fade, so nothing happens.
            var mixer = _audioConfig.AmbientMixerGroup != null ? _audioConfig.AmbientMixerGroup.audioMixer : null;
            if (mixer == null)
            {
                return;
            }

            // The fade starts from the mixer's current value, so a fade started mid-way continues
            // from where the parameter stands.
            if (!mixer.GetFloat(parameter, out float start))
            {
                start = defaultValue;
            }

            // Time advances by the frame's delta. For example, with duration 2 at time 0.5 and no
            // curve, t is 0.25 and the value is a quarter of the way to the target. With a
            // duration of 0 or less the loop never runs.
            for (float time = 0f; time < duration; time += Time.deltaTime)
            {
                float t = curve != null ? curve.Evaluate(time / duration) : time / duration;
                mixer.SetFloat(parameter, Mathf.Lerp(start, target, t));
                await UniTask.Yield();
            }
            // The loop stops before t reaches 1, so this final write lands exactly on the target.
            mixer.SetFloat(parameter, target);
        }
    }
}
