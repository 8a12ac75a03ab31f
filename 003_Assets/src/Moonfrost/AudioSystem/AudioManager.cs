/*
 * A game service that loads the audio config prefab from Addressables and keeps its instance
 * across scene loads. It also builds a rotating pool of one-shot SFX sources and creates the
 * background and ambient managers. Other members read the config and the pool, so they need
 * Initialize to have finished, which the callback signals with true. One-shot sounds take the next
 * pool source in turn. Each continuous sound gets its own new looping source and an id to stop it
 * with.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.Audio.Data;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

namespace Moonfrost.AudioSystem
{
    public class AudioManager : IGameService
    {
        private const string kAudioConfigAddress = "Moonfrost/Audio/AudioConfig";
        private const string kMixerSFXVolume = "SFXVol";

        private readonly AudioSFXConfigDataLoader _sfxConfigLoader = new AudioSFXConfigDataLoader();
        private AudioConfig _audioConfig;
        private readonly List<AudioSource> _sfxSources = new List<AudioSource>();
        private readonly Dictionary<int, AudioSource> _continuousSources = new Dictionary<int, AudioSource>();
        /// <summary>
        /// Index of the pool source the next one-shot uses; it wraps around the pool.
        /// </summary>
        private int _nextSFXSource;
        /// <summary>
        /// Continuous ids count up from 0 and are never reused.
        /// </summary>
        private int _nextContinuousId;

        public BackgroundAudioManager Background { get; private set; }
        public AmbientAudioManager Ambient { get; private set; }

        public float SFXVolume
        {
            set
            {
                // Converts linear 0..1 to decibels: 1 gives 0 dB, 0.5 about -6 dB and 0.1 gives
                // -20 dB. Values below 0.0001 are pinned to -80 dB, which avoids log10(0).
                float normValue = value < 0.0001f ? -80f : Mathf.Log10(value) * 20;
                _audioConfig.SFXMixerGroup.audioMixer.SetFloat(kMixerSFXVolume, normValue);
            }
        }

        public void Initialize(Action<bool> callback)
        {
            InitTask(callback).Forget();
        }

        private async UniTaskVoid InitTask(Action<bool> callback)
        {
            GameObject prefab = await Addressables.LoadAssetAsync<GameObject>(kAudioConfigAddress);
            GameObject audioObject = Object.Instantiate(prefab);
            // Keeps the config and every source under it alive across scene loads.
            Object.DontDestroyOnLoad(audioObject);
            _audioConfig = audioObject.GetComponent<AudioConfig>();

            // Max(1, …) guarantees at least one source, so the modulo in PlaySFX never divides by
            // zero. For example, MaxConcurrentSFX 0 still yields one source, "SFX0".
            for (int i = 0; i < Mathf.Max(1, _audioConfig.MaxConcurrentSFX); i++)
            {
                _sfxSources.Add(CreateSource("SFX" + i, audioObject.transform));
            }

            Background = new BackgroundAudioManager(_audioConfig);
            Ambient = new AmbientAudioManager(_audioConfig);
            // The callback is invoked only here, with true, once the config, the pool and both
            // managers exist.
            callback?.Invoke(true);
        }

        public void Destroy()
        {
            // The pool and continuous sources are children of the config object, so destroying it
            // removes them too.
            if (_audioConfig != null)
            {
                Object.Destroy(_audioConfig.gameObject);
            }
        }

        // Sound assets come as ScriptableObject too: the dialogue package holds the game's AudioSFXConfigBase assets as such.
        public void PlaySFX(ScriptableObject sfxAsset, Transform source = null)
        {
            // Anything that is not an AudioSFXConfigBase, null included, plays nothing.
            if (!(sfxAsset is AudioSFXConfigBase config))
            {
                return;
            }

            AudioSource audioSource = _sfxSources[_nextSFXSource];
            // Round-robin: with 4 sources the indices go 0, 1, 2, 3, 0, so the fifth sound reuses
            // the first source.
            _nextSFXSource = (_nextSFXSource + 1) % _sfxSources.Count;
            Setup(audioSource, config, source);
            audioSource.PlayOneShot(audioSource.clip);
        }

        public void PlaySFX(string sfxConfigId, Transform source = null)
        {
            // Null or empty ids are skipped. Whatever the loader returns goes through the same
            // type check.
            if (!string.IsNullOrEmpty(sfxConfigId))
            {
                PlaySFX(_sfxConfigLoader.Get(sfxConfigId), source);
            }
        }

        public int StartContinuousSFX(ScriptableObject sfxAsset, Transform source = null)
        {
            if (!(sfxAsset is AudioSFXConfigBase config))
            {
                // -1 means nothing started, and it can never clash with a real id because ids
                // start at 0.
                return -1;
            }

            // Each continuous sound gets a fresh GameObject under the config, which
            // StopContinuousSFX destroys.
            AudioSource audioSource = CreateSource("ContinuousSFX", _audioConfig.transform);
            Setup(audioSource, config, source);
            audioSource.loop = true;
            audioSource.Play();

            int id = _nextContinuousId++;
            _continuousSources[id] = audioSource;
            return id;
        }

        public void StopContinuousSFX(int id)
        {
            // Unknown or already stopped ids are ignored, so calling stop twice is harmless.
            if (_continuousSources.TryGetValue(id, out AudioSource audioSource))
            {
                _continuousSources.Remove(id);
                audioSource.Stop();
                Object.Destroy(audioSource.gameObject);
            }
        }

        public void SkipToNextBGM()
        {
            Background.SkipToNextBGM();
        }

        private void Setup(AudioSource audioSource, AudioSFXConfigBase config, Transform source)
        {
            audioSource.clip = config.Clip;
            // A config's own Output group wins; otherwise the sound goes to the shared SFX group.
            audioSource.outputAudioMixerGroup = config.Output != null ? config.Output : _audioConfig.SFXMixerGroup;
            // Volume and pitch are drawn fresh for each play from their x..y ranges; for example,
            // Pitch (0.9, 1.1) varies each play by up to 10%.
            audioSource.volume = UnityEngine.Random.Range(config.Volume.x, config.Volume.y);
            audioSource.pitch = UnityEngine.Random.Range(config.Pitch.x, config.Pitch.y);
            // The position is copied from the source transform once, at play time, and the sound
            // does not follow it afterwards.
            audioSource.transform.position = source != null ? source.position : _audioConfig.transform.position;
        }

        private static AudioSource CreateSource(string name, Transform parent)
        {
            var sourceObject = new GameObject(name);
            sourceObject.transform.SetParent(parent);
            AudioSource audioSource = sourceObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            return audioSource;
        }
    }
}
