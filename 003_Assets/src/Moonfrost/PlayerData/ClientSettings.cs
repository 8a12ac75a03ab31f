/*
 * Holds audio and display preferences, applies each change to the engine at once and stores it in
 * PlayerPrefs. Initialize loads stored values through the property setters, so loading also
 * reapplies them to AudioListener, the audio manager and Screen. The music and SFX setters look up
 * AudioManager through ServiceLocator, so that service must be registered before Initialize runs.
 * Screen mode is stored as its position in PauseMenu.s_screenModeValues rather than as the enum
 * value, so reordering that collection changes what saved numbers mean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moonfrost.Services;
using Moonfrost.UI;
using UnityEngine;

namespace Moonfrost.PlayerData
{
    public class ClientSettings : IGameService
    {
        /// <summary>
        /// Returns the runtime type name, "ClientSettings" for this class.
        /// </summary>
        public string Name => GetType().Name;

        private const string MASTER_VOLUME_KEY = "MasterVolume";
        private const string MUSIC_VOLUME_KEY = "MusicVolume";
        private const string SFX_VOLUME_KEY = "SFXVolume";
        private const string SCREEN_MODE_KEY = "ScreenMode";
        private const string SCREEN_RESOLUTION_KEY = "ScreenResolution";

        private float _masterVolume;
        private float _musicVolume;
        private float _sfxVolume;
        /// <summary>
        /// Used when no mode is stored or the stored index cannot be resolved.
        /// </summary>
        private const FullScreenMode DEFAULT_SCREEN_MODE = FullScreenMode.FullScreenWindow;
        private FullScreenMode _screenMode;
        private Resolution _screenResolution;

        public float MasterVolume
        {
            get => _masterVolume;
            set
            {
                // AudioListener.volume scales all audio; music and SFX levels are set separately
                // on the audio manager.
                AudioListener.volume = value;

                PlayerPrefs.SetFloat(MASTER_VOLUME_KEY, value);
                _masterVolume = value;
            }
        }

        public float MusicVolume
        {
            get => _musicVolume;
            set
            {
                ServiceLocator.Active.Get<AudioSystem.AudioManager>().Background.Volume = value;

                PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, value);
                _musicVolume = value;
            }
        }

        public float SFXVolume
        {
            get => _sfxVolume;
            set
            {
                ServiceLocator.Active.Get<AudioSystem.AudioManager>().SFXVolume = value;

                PlayerPrefs.SetFloat(SFX_VOLUME_KEY, value);
                _sfxVolume = value;
            }
        }

        public FullScreenMode ScreenMode
        {
            get => _screenMode;
            set
            {
                Screen.fullScreenMode = value;
                // Linear search for the position of value in s_screenModeValues, and that position
                // is what gets saved. If value is not in the collection, nothing is written, but
                // the mode is still applied and cached.
                for (int i = 0; i < PauseMenu.s_screenModeValues.Count; i++)
                {
                    if (PauseMenu.s_screenModeValues
                        .ElementAt(i).Key == value)
                    {
                        PlayerPrefs.SetInt(SCREEN_MODE_KEY, i);
                        break;
                    }
                }
                _screenMode = value;
            }
        }

        public Resolution ScreenResolution
        {
            get => _screenResolution;
            set
            {
                // Keeps the current full-screen mode rather than the cached ScreenMode field.
                Screen.SetResolution(value.width, value.height, Screen.fullScreenMode);
                // Saved as width, 'x', height, so 1920 by 1080 becomes "1920x1080", which
                // LoadSettings splits on 'x'.
                PlayerPrefs.SetString(SCREEN_RESOLUTION_KEY, $"{value.width}x{value.height}");
                _screenResolution = value;
            }
        }

        /// <summary>
        /// Filled by LoadSettings from Screen.resolutions, so it is null until Initialize has run.
        /// </summary>
        public List<Resolution> SupportedResolutions { get; private set; }

        public void Initialize(Action<bool> callback)
        {
            LoadSettings();
            // Reports success once LoadSettings returns.
            callback.Invoke(true);
        }

        public void Destroy()
        {

        }

        private void LoadSettings()
        {
            SupportedResolutions = Screen.resolutions.ToList();
            // A missing key defaults to full volume, 1.
            MasterVolume = PlayerPrefs.HasKey(MASTER_VOLUME_KEY) ? PlayerPrefs.GetFloat(MASTER_VOLUME_KEY) : 1f;
            MusicVolume = PlayerPrefs.HasKey(MUSIC_VOLUME_KEY) ? PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY) : 1f;
            SFXVolume = PlayerPrefs.HasKey(SFX_VOLUME_KEY) ? PlayerPrefs.GetFloat(SFX_VOLUME_KEY) : 1f;
            try
            {
                // ElementAt throws for an index outside the collection, for example a saved 3 when
                // only indices 0 to 2 exist. The catch then falls back to the default and deletes
                // the stale key.
                ScreenMode = PlayerPrefs.HasKey(SCREEN_MODE_KEY) ? PauseMenu.s_screenModeValues.Keys.ElementAt(PlayerPrefs.GetInt(SCREEN_MODE_KEY)) : DEFAULT_SCREEN_MODE;
            }
            catch
            {
                ScreenMode = DEFAULT_SCREEN_MODE;
                PlayerPrefs.DeleteKey(SCREEN_MODE_KEY);
            }

            // With no saved resolution, Screen is left as it is and _screenResolution keeps its
            // default value.
            if (PlayerPrefs.HasKey(SCREEN_RESOLUTION_KEY))
            {
                string[] res = PlayerPrefs.GetString(SCREEN_RESOLUTION_KEY).Split('x');
                int width = int.Parse(res[0]);
                int height = int.Parse(res[1]);
                // Only width and height are set; the other Resolution fields keep their defaults.
                ScreenResolution = new Resolution { width = width, height = height };
            }
        }

        /// <summary>
        /// Static, so it can run without a service instance. It clears storage only: cached fields
        /// and engine state stay unchanged, and PlayerPrefs.Save writes the deletions out
        /// immediately.
        /// </summary>
        public static void ClearPreferences()
        {
            PlayerPrefs.DeleteKey(MASTER_VOLUME_KEY);
            PlayerPrefs.DeleteKey(MUSIC_VOLUME_KEY);
            PlayerPrefs.DeleteKey(SFX_VOLUME_KEY);
            PlayerPrefs.DeleteKey(SCREEN_MODE_KEY);
            PlayerPrefs.DeleteKey(SCREEN_RESOLUTION_KEY);
            PlayerPrefs.Save();
        }
    }
}
