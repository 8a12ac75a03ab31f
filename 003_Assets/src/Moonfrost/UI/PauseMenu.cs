/*
 * Binds the pause menu's volume sliders and screen mode and resolution selectors to the shared
 * ClientSettings service. Initialize fetches the settings, pushes the current values into each
 * control and then fires the opened event. The public setters write user changes straight back
 * into the settings, so Initialize must run before any of them. The screen mode and resolution
 * selectors work by index: the selector list and the matching setter read the same collection in
 * the same order, so an index maps to the same value both ways.
 */
using System.Collections.Generic;
using System.Linq;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.UI.Components;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Moonfrost.UI
{
    public class PauseMenu : UIScreenView
    {
        private ClientSettings _settings;

        [SerializeField]
        private Slider _masterVolume;

        [SerializeField]
        private Slider _musicVolume;

        [SerializeField]
        private Slider _sfxVolume;

        [SerializeField]
        private ValueSelector _screenModeSelector;

        [SerializeField]
        private ValueSelector _resolutionSelector;

        [SerializeField]
        private UnityEvent _onOpened;

        private const string SCREEN_MODE_FULLSCREEN_LOC = "Exclusive Full Screen";
        private const string SCREEN_MODE_MAXIMISED_LOC = "Maximised Window";
        private const string SCREEN_MODE_BORDERLESS_LOC = "Full Screen Windowed";
        private const string SCREEN_MODE_WINDOWED_LOC = "Windowed";

        /// <summary>
        /// Display label for each screen mode, in selector order. Initialize looks up the saved
        /// ScreenMode here, so a mode that has no entry throws KeyNotFoundException at that lookup.
        /// </summary>
        public static Dictionary<FullScreenMode, string> s_screenModeValues = new Dictionary<FullScreenMode, string>()
        {
            { FullScreenMode.ExclusiveFullScreen, SCREEN_MODE_FULLSCREEN_LOC },
            { FullScreenMode.FullScreenWindow, SCREEN_MODE_BORDERLESS_LOC },
            { FullScreenMode.Windowed, SCREEN_MODE_WINDOWED_LOC },
        };

        /// <summary>
        /// Open state is the GameObject's own active flag, and assignments are ignored.
        /// </summary>
        public override bool IsOpen
        {
            get => gameObject.activeSelf;
            set { }
        }

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            _settings = ServiceLocator.Active.Get<ClientSettings>();

            _masterVolume.value = _settings.MasterVolume;
            _musicVolume.value = _settings.MusicVolume;
            _sfxVolume.value = _settings.SFXVolume;
            _screenModeSelector.SetValues(s_screenModeValues.Values, s_screenModeValues[_settings.ScreenMode]);

            // Matches only on width and height, ignoring refresh rate. FindIndex returns -1 when
            // nothing matches, and Mathf.Max on the next line turns that into 0, so the selector
            // shows the first supported resolution.
            int currentResIndex = _settings.SupportedResolutions.FindIndex(x => x.height == _settings.ScreenResolution.height && x.width == _settings.ScreenResolution.width);
            // Unity's Resolution text puts the refresh rate after '@', and the label keeps only
            // the part before it. For example, "1920 x 1080 @ 60Hz" becomes "1920 x 1080 ". Every
            // string must contain '@', or Substring gets a length of -1 and throws.
            _resolutionSelector.SetValues(_settings.SupportedResolutions.Select(x => x.ToString()).Select(x => x.Substring(0, x.IndexOf('@'))), Mathf.Max(0, currentResIndex));
            _onOpened.Invoke();
        }

        public override bool OnBackPressed()
        {
            Close();
            return true;
        }

        public void SetMasterVolume(float value)
        {
            _settings.MasterVolume = value;
        }

        public void SetMusicVolume(float value)
        {
            _settings.MusicVolume = value;
        }

        public void SetSFXVolume(float value)
        {
            _settings.SFXVolume = value;
        }

        /// <summary>
        /// The selector index is mapped back through ElementAt, in the same dictionary order that
        /// filled the selector in Initialize.
        /// </summary>
        public void SetScreenMode(int index)
        {
            _settings.ScreenMode = s_screenModeValues.ElementAt(index).Key;
        }

        /// <summary>
        /// The index refers to SupportedResolutions, the list the selector labels were built from.
        /// An out-of-range index throws.
        /// </summary>
        public void SetScreenResolution(int index)
        {
            _settings.ScreenResolution = _settings.SupportedResolutions[index];
        }
    }
}
