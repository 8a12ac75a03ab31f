/*
 * Plays background music for three modes (farm, daytime build and night-time build), each on its
 * own AudioSource on one created GameObject, and crossfades between them. Each mode is a string
 * key into four concurrent dictionaries that the async loops poll every frame. StartMusicList runs
 * a playlist while the mode's active flag is true. FadeToTargetVolume moves the volume along an
 * AnimationCurve, and a fade-out flagged to stop clears that flag when it ends, which ends the
 * playlist loop. Mode changes only write flags and start fades, and the farm loop keeps playing
 * muted during build mode.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Moonfrost.AudioSystem;
using Cysharp.Threading.Tasks;
using UnityEngine;
using CALVAREN.RandomChoice;

namespace Moonfrost
{
	public class BackgroundAudioManager
	{
        static string FARM_MODE = "farmMode";
		static string BUILD_MODE_DAY = "buildModeDay";
		static string BUILD_MODE_NIGHT = "buildModeNight";
		static string MIXER_MUSIC_VOLUME = "BGMVol";

        AudioSource _backgroundMusicAudioSource;
        AudioConfig _audioConfig;
		AudioSource _buildModeDayAudioSource;
		AudioSource _buildModeNightAudioSource;
		DayNightManager _dayNightManager;
		/// <summary>
		/// Target of the fade now running for each mode. A key exists only while a fade runs, which
		/// is how a second FadeToTargetVolume call finds and redirects it instead of starting
		/// another loop.
		/// </summary>
		ConcurrentDictionary<string, float> _gameModeVolumeTargets = new ConcurrentDictionary<string, float>();
		/// <summary>
		/// Per-mode skip flag, polled by StartMusicList and cleared once it has moved to the next
		/// track.
		/// </summary>
		ConcurrentDictionary<string, bool> _skipTrackRequests = new ConcurrentDictionary<string, bool>();
		/// <summary>
		/// Set by fades requested with stopOnMute; checked when a fade ends below 0.5 to stop the
		/// source and deactivate the mode.
		/// </summary>
		ConcurrentDictionary<string, bool> _stopAfterFade = new ConcurrentDictionary<string, bool>();
		/// <summary>
		/// Per-mode active flag; a playlist loop runs only while its entry is true. StartMusicList
		/// reads entries with the indexer, so the key must be written before its loop starts.
		/// </summary>
		ConcurrentDictionary<string, bool> _isInGameMode = new ConcurrentDictionary<string, bool>();

        public BackgroundAudioManager(AudioConfig audioConfig)
        {
            _audioConfig = audioConfig;
            
            GameObject audioManagerGO = new GameObject("BackgroundMusic");
            _backgroundMusicAudioSource = audioManagerGO.AddComponent<AudioSource>();
            _backgroundMusicAudioSource.outputAudioMixerGroup = _audioConfig.FarmModeMixerGroup;
			
			_buildModeDayAudioSource = audioManagerGO.AddComponent<AudioSource>();
			_buildModeDayAudioSource.volume = 0f;
			_buildModeDayAudioSource.loop = false;
			_buildModeDayAudioSource.outputAudioMixerGroup = _audioConfig.BuildModeMixerGroup;

			_buildModeNightAudioSource = audioManagerGO.AddComponent<AudioSource>();
			_buildModeNightAudioSource.volume = 0f;
			_buildModeNightAudioSource.loop = false;
			_buildModeNightAudioSource.outputAudioMixerGroup = _audioConfig.BuildModeMixerGroup;

			// EnterFarmMode has to come first, because it writes the farm keys that StartMusicList
			// reads with the indexer.
			EnterFarmMode();
			StartMusicList(FARM_MODE, _audioConfig.Playlist, _backgroundMusicAudioSource).Forget();
		}

		public void SetDayNightManager(DayNightManager dayNightManager)
		{
			_dayNightManager = dayNightManager;
			if (_dayNightManager != null)
			{
				_dayNightManager.OnNightTimeChange += OnNightTimeChange;
			}
		}

		~BackgroundAudioManager()
		{
			if (_dayNightManager != null)
			{
				_dayNightManager.OnNightTimeChange -= OnNightTimeChange;
			}
		}

		public void SkipToNextBGM()
		{
			if(_audioConfig.Playlist.Count <= 0)
            {
				return;
			}

			// Only the farm playlist can be skipped this way; StartMusicList consumes the request
			// at the end of the current intro or loop.
			_skipTrackRequests[FARM_MODE] = true;
		}

		/// <summary>
		/// Converts between linear amplitude and the mixer's decibel parameter. Setting 0.5 writes
		/// 20·log10(0.5) ≈ -6.02 dB, which reads back as 10^(-6.02/20) ≈ 0.5. Values under 0.0001
		/// write -80 dB, and -80 dB or lower reads as 0.
		/// </summary>
		public float Volume
		{
			get
			{
				float result = 0;
            	_audioConfig.MusicMixerGroup.audioMixer.GetFloat(MIXER_MUSIC_VOLUME, out result);
				return result <= -80f ? 0f : Mathf.Pow(10f, result / 20f);
			}

			set
			{
				float normValue = value < 0.0001f ? -80f : Mathf.Log10(value) * 20;
				_audioConfig.MusicMixerGroup.audioMixer.SetFloat(MIXER_MUSIC_VOLUME, normValue);
			}
		}

		void EnterFarmMode()
		{
			_isInGameMode[FARM_MODE] = true;
			_skipTrackRequests[FARM_MODE] = false;
			FadeToTargetVolume(FARM_MODE, _backgroundMusicAudioSource, 1f, _audioConfig.FarmModeFadeCurve).Forget();
		}

		void ExitFarmMode()
		{
			// There is no stopOnMute here, so the farm source keeps playing silently and its
			// playlist loop stays alive for EnterFarmMode to fade back in.
			FadeToTargetVolume(FARM_MODE, _backgroundMusicAudioSource, 0f, _audioConfig.FarmModeFadeCurve).Forget();
		}

		/// <summary>
		/// IsNightTime is read directly, so SetDayNightManager must have been given a manager
		/// first. Only the build source for the current time of day is activated and started.
		/// </summary>
		public void EnterBuildMode()
		{
			ExitFarmMode();
			_skipTrackRequests[BUILD_MODE_NIGHT] = false;
			_skipTrackRequests[BUILD_MODE_DAY] = false;
			if (_dayNightManager.IsNightTime)
			{
				_isInGameMode[BUILD_MODE_NIGHT] = true;
				_isInGameMode[BUILD_MODE_DAY] = false;
				FadeToTargetVolume(BUILD_MODE_NIGHT, _buildModeNightAudioSource, 1f, _audioConfig.BuildModeFadeCurve).Forget();
				StartMusicList(BUILD_MODE_NIGHT, _audioConfig.BuildModeNightPlaylist, _buildModeNightAudioSource).Forget();
			}
			else
			{
				_isInGameMode[BUILD_MODE_NIGHT] = false;
				_isInGameMode[BUILD_MODE_DAY] = true;
				FadeToTargetVolume(BUILD_MODE_DAY, _buildModeDayAudioSource, 1f, _audioConfig.BuildModeFadeCurve).Forget();
				StartMusicList(BUILD_MODE_DAY, _audioConfig.BuildModeDayPlaylist, _buildModeDayAudioSource).Forget();
			}
		}

		public void ExitBuildMode()
		{
			// Both fades stop their sources on reaching silence, which also clears their active
			// flags and so ends their playlist loops.
			FadeToTargetVolume(BUILD_MODE_DAY, _buildModeDayAudioSource, 0f, _audioConfig.BuildModeFadeCurve, true).Forget();
			FadeToTargetVolume(BUILD_MODE_NIGHT, _buildModeNightAudioSource, 0f, _audioConfig.BuildModeFadeCurve, true).Forget();
			EnterFarmMode();
		}
		
		void OnNightTimeChange(bool isNightTime)
		{
			// Acts only while a build mode is active. It swaps the active build source: the
			// outgoing one fades out and stops, and the incoming one fades in and starts its
			// playlist if it is not already playing.
			if (((_isInGameMode.TryGetValue(BUILD_MODE_DAY, out var inBuildModeDay) && inBuildModeDay)
				|| (_isInGameMode.TryGetValue(BUILD_MODE_NIGHT, out var inBuildModeNight) && inBuildModeNight)))
			{
				if (isNightTime)
				{
					_isInGameMode[BUILD_MODE_NIGHT] = true;
					_isInGameMode[BUILD_MODE_DAY] = false;
					FadeToTargetVolume(BUILD_MODE_DAY, _buildModeDayAudioSource, 0f, _audioConfig.BuildModeFadeCurve, true).Forget();
					FadeToTargetVolume(BUILD_MODE_NIGHT, _buildModeNightAudioSource, 1f, _audioConfig.BuildModeFadeCurve).Forget();
					if (!_buildModeNightAudioSource.isPlaying)
					{
						StartMusicList(BUILD_MODE_NIGHT, _audioConfig.BuildModeNightPlaylist, _buildModeNightAudioSource).Forget();
					}
				}
				else
				{
					_isInGameMode[BUILD_MODE_NIGHT] = false;
					_isInGameMode[BUILD_MODE_DAY] = true;
					FadeToTargetVolume(BUILD_MODE_DAY, _buildModeDayAudioSource, 1f, _audioConfig.BuildModeFadeCurve).Forget();
					FadeToTargetVolume(BUILD_MODE_NIGHT, _buildModeNightAudioSource, 0f, _audioConfig.BuildModeFadeCurve, true).Forget();
					if (!_buildModeDayAudioSource.isPlaying)
					{
						StartMusicList(BUILD_MODE_DAY, _audioConfig.BuildModeDayPlaylist, _buildModeDayAudioSource).Forget();
					}
				}
			}
		}

		/// <summary>
		/// A fade-out (target below 0.5) reads the curve forward from time 0 to its last key. A
		/// fade-in reads it backward from the last key to 0, and afterwards the volume is set
		/// exactly to the target.
		/// </summary>
		async UniTaskVoid FadeToTargetVolume(string modekey, AudioSource audioSource, float targetVolume, AnimationCurve fadeCurve, bool stopOnMute = false)
		{
			if (stopOnMute)
			{
				_stopAfterFade[modekey] = true;
			}

			// If a fade for this mode is already running, it is handed the new target and this
			// call returns; that loop sees the change and reverses.
			if (_gameModeVolumeTargets.ContainsKey(modekey))
			{
				if (_gameModeVolumeTargets.TryUpdate(modekey, targetVolume, _gameModeVolumeTargets[modekey]))
				{
					return;
				}
			}
			_gameModeVolumeTargets[modekey] = targetVolume;
			float startTime = Time.realtimeSinceStartup;
			float fadeCurveDuration = fadeCurve.keys[fadeCurve.length - 1].time;
			float startCurveTime = targetVolume < 0.5f ? 0f : fadeCurveDuration;
			int dir = targetVolume < 0.5f ? 1 : -1;
			// Runs past the curve's duration while the target differs from the one this loop last
			// took, so a late redirect is still applied.
			while ((Time.realtimeSinceStartup <= startTime + fadeCurveDuration || !Equals(targetVolume, _gameModeVolumeTargets[modekey])))
			{
				if (targetVolume != _gameModeVolumeTargets[modekey])
				{
					targetVolume = _gameModeVolumeTargets[modekey];
					startCurveTime = targetVolume < 0.5f ? 0f : fadeCurveDuration;
					dir *= -1;
					// Reverses from the same curve point. For a 2 s curve reversed 0.5 s into a
					// fade-out, elapsed becomes 1.5 s, so the fade-in reads 2 - 1.5 = 0.5 and
					// moves back toward 0.
					startTime = Time.realtimeSinceStartup - (fadeCurveDuration - (Time.realtimeSinceStartup - startTime));
				}
				float volume = fadeCurve.Evaluate(startCurveTime + (dir * (Time.realtimeSinceStartup - startTime)));
				audioSource.volume = volume;
				await UniTask.Yield();
			}

			// Removing the key marks no fade as running, so the next call starts a fresh loop.
			_gameModeVolumeTargets.TryRemove(modekey, out var newTargetVolume);
			if (newTargetVolume < 0.5f && _stopAfterFade.TryGetValue(modekey, out var stopAfter) && stopAfter)
			{
				audioSource.Stop();
				_stopAfterFade[modekey] = false;
				_isInGameMode[modekey] = false;
			}

			// Snaps to the exact target, because the last curve sample can fall short of it.
			audioSource.volume = newTargetVolume;
		}

		async UniTaskVoid StartMusicList(string modekey, List<MusicTrack> musicList, AudioSource audioSource)
		{
			// Returns at once for an empty list or a source that is already playing, which keeps a
			// second loop off the same source.
			if (musicList.Count == 0 || audioSource.isPlaying)
			{
				return;
			}
			int index = SeededRandom.GetRealtimeRange(0, musicList.Count);

			while (_isInGameMode[modekey])
			{
				MusicTrack nextTrack = musicList[index];
				audioSource.clip = nextTrack.IntroClip;
				audioSource.loop = false;
				audioSource.Play();
				// The intro wait is the clip length plus _audioConfig.DSPTime in real time.
				float endTime = Time.realtimeSinceStartup + _audioConfig.DSPTime + nextTrack.IntroClip.length;
				// A skip during the intro also ends the loop-clip wait at once, because the flag
				// is cleared only after it, so playback moves straight on to the next track.
				while (Time.realtimeSinceStartup < endTime && _isInGameMode[modekey] && !_skipTrackRequests[modekey])
				{
					await UniTask.Yield();
				}
				// Leaving the mode only ends this loop; the source itself is stopped by a
				// stopOnMute fade.
				if (!_isInGameMode[modekey])
                {
					break;
				}
				audioSource.clip = nextTrack.LoopClip;
				audioSource.loop = true;
				audioSource.Play();
				while (_isInGameMode[modekey] && !_skipTrackRequests[modekey])
				{
					await UniTask.Yield();
				}
				// Wraps around: with 3 tracks, index 2 becomes 0.
				index = ++index % musicList.Count;
				_skipTrackRequests[modekey] = false;
			}
		}
	}
}
