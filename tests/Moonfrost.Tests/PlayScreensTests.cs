/*
 * Exercises the in-game UI over a full offline session, which xUnit builds fresh for each test:
 * the constructor boots the game, plays offline and picks the Farmer through the base class, and
 * every text sent to Debug.Logged is gathered in a list. Each test acts as the player does,
 * clicking buttons found by path, performing input actions and pressing debug sheet cells. It then
 * steps frames and reads back PlayerPrefs, service state, audio sources and the scene. The private
 * Press walks the debug sheet from its root to a page and a cell, so tests reach game commands
 * without further setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moonfrost.AudioSystem;
using Moonfrost.Services;
using Moonfrost.UI;
using UnityDebugSheet.Runtime.Core.Scripts;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Moonfrost.Tests
{
    /// <summary>The UI around play in an offline session: pause menu and settings, notifications, the debug sheet, audio, analytics.</summary>
    [Collection("ServiceLocator")]
    public sealed class PlayScreensTests : PlaySession
    {
        /// <summary>
        /// Filled by OnLogged from the constructor on. Subscribing before StartSession means lines
        /// logged during boot and character selection are captured too.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        public PlayScreensTests()
        {
            Debug.Logged += OnLogged;
            StartSession(10);
        }

        public override void Dispose()
        {
            // Debug.Logged is static, so a handler left attached would keep this instance alive
            // and keep collecting the lines of later tests.
            Debug.Logged -= OnLogged;
            base.Dispose();
        }

        private void OnLogged(LogType type, string text) => _log.Add(text);

        [Fact]
        public void ThePauseMenuBlocksPlayAndKeepsVolumesAndTheScreenModeInPlayerPrefs()
        {
            Click("MenuButton(Clone)/Button");
            RunUntil(() => GameObject.Find("PauseMenu(Clone)") != null);
            // Opening the pause menu must disable Move, and closing it must enable Move again.
            Assert.False(InputAction.Find("Player/Move").enabled);

            // Assigning Slider.value raises onValueChanged just as a drag would, so the menu
            // reacts as it would to the player.
            Find("PauseMenu(Clone)/MusicVolume").GetComponent<Slider>().value = 0.25f;
            Find("PauseMenu(Clone)/SFXVolume").GetComponent<Slider>().value = 0.5f;
            Assert.Equal("Full Screen Windowed", Text("PauseMenu(Clone)/ScreenMode/Value"));
            Click("PauseMenu(Clone)/ScreenMode/Left");
            Assert.Equal("Exclusive Full Screen", Text("PauseMenu(Clone)/ScreenMode/Value"));
            Click("PauseMenu(Clone)/Resolution/Right");
            Assert.True(InputAction.Find("UI/Back").Perform());
            EngineLoop.Frames(2);
            Assert.Null(GameObject.Find("PauseMenu(Clone)"));
            Assert.True(InputAction.Find("Player/Move").enabled);

            Assert.Equal(0.25f, PlayerPrefs.GetFloat("MusicVolume"));
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("SFXVolume"));
            Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
            Assert.Equal("1600x900", PlayerPrefs.GetString("ScreenResolution"));
            Assert.Equal(0.25f, ServiceLocator.Active.Get<AudioManager>().Background.Volume, 3);

            // Reopened, the menu shows the chosen screen mode.
            Click("MenuButton(Clone)/Button");
            // The closed menu was destroyed, so the reopened one must read the saved choices back.
            RunUntil(() => GameObject.Find("PauseMenu(Clone)") != null);
            Assert.Equal("Exclusive Full Screen", Text("PauseMenu(Clone)/ScreenMode/Value"));
            Assert.Equal(0.25f, Find("PauseMenu(Clone)/MusicVolume").GetComponent<Slider>().value);
        }

        [Fact]
        public void ToastsShowTheirMessageAndNewItemsGetASideNotificationWithTheNewBadgeOnce()
        {
            ServiceLocator.Active.Get<UIManager>().OpenGameplayNotification("CRAFTING_ERROR", "Not enough wood");
            EngineLoop.Frames(1);
            Assert.Equal("Not enough wood", Text("GameplayNotifications(Clone)/Container/Toast(Clone)/Text"));
            // Find returns null when either the root or the child path is missing, so this checks
            // that the toast is gone 150 frames later.
            EngineLoop.Frames(150);
            Assert.Null(Find("GameplayNotifications(Clone)/Container/Toast(Clone)"));

            Press("Items", "Add Item", "0 - Straw Hat");
            Assert.Equal("Straw Hat", Text("SideNotifications(Clone)/Container/Pickup(Clone)/Label"));
            // On the first pickup of an item the New badge shows. Adding the same item again still
            // brings a notification, but with the badge hidden.
            Assert.True(Find("SideNotifications(Clone)/Container/Pickup(Clone)/New").gameObject.activeSelf);
            EngineLoop.Frames(150);
            Assert.Null(Find("SideNotifications(Clone)/Container/Pickup(Clone)"));

            Press("Items", "Add Item", "0 - Straw Hat");
            Assert.False(Find("SideNotifications(Clone)/Container/Pickup(Clone)/New").gameObject.activeSelf);
        }

        [Fact]
        public void EveryDebugSheetPageOpensAndTheUIEventAndSoundCellsCallTheGame()
        {
            DebugSheet sheet = DebugSheet.Instance;
            List<string> links = sheet.CurrentPage.Cells.Where(c => c.Kind == "PageLink").Select(c => c.Label).ToList();
            Assert.Equal(14, links.Count);
            foreach (string link in links)
            {
                sheet.CurrentPage.FindCell(link).Press();
                EngineLoop.Frames(3);
                // Math.Min folds the cell count to 0 or 1. For example, a page with 7 cells gives
                // 1, so every page except Weather must show a cell, and Weather must be empty.
                Assert.Equal(link == "Weather" ? 0 : 1, Math.Min(1, sheet.CurrentPage.Cells.Count));
                // FindCell searches only the current page, so the sheet goes back to the root
                // before the next link is pressed.
                sheet.PopPage(true);
            }

            Press("UI", "Enabled", "off");
            Assert.False(ServiceLocator.Active.Get<UIManager>().GlobalUIEnabled);
            Assert.Null(GameObject.Find("Hotbar(Clone)"));
            Press("UI", "Enabled", "on");
            Assert.NotNull(GameObject.Find("Hotbar(Clone)"));

            Press("Sound", "Music", "off");
            Assert.Equal(0f, ServiceLocator.Active.Get<AudioManager>().Background.Volume);

            Press("Event", "Show Event Ended");
            RunUntil(() => GameObject.Find("EndOfEvent(Clone)") != null);
            Assert.False(InputAction.Find("Player/Move").enabled);
        }

        [Fact]
        public void MusicFollowsFarmAndBuildModeByDayAndNightAndBuildModePlaysItsSFX()
        {
            // The sources are read by index: 0 holds the farm loop, 1 the build-mode day loop and
            // 2 the build-mode night loop.
            AudioSource[] music = GameObject.Find("BackgroundMusic").GetComponents<AudioSource>();
            Assert.Equal("FarmLoop", music[0].clip.name);
            Assert.True(music[0].isPlaying);

            Click("BuildModeEnterButton(Clone)/Button");
            EngineLoop.Frames(60);
            Assert.Equal(0f, music[0].volume);
            Assert.Equal("BuildDayLoop", music[1].clip.name);
            // The activation sound is found by the name of its one-shot clip, on any source under
            // the audio config.
            Assert.Contains(GameObject.Find("AudioConfig(Clone)").GetComponentsInChildren<AudioSource>(),
                s => s.oneShotClip != null && s.oneShotClip.name == "BuildModeActivated");

            Press("World Time", "Advance to 2300");
            // The test waits up to 3000 frames for the night flag, then runs 60 more frames before
            // it checks the night loop.
            RunUntil(() => ServiceLocator.Active.Get<DayNightManager>().IsNightTime, 3000);
            EngineLoop.Frames(60);
            Assert.True(music[2].isPlaying);
            Assert.Equal("BuildNightLoop", music[2].clip.name);
            Assert.False(music[1].isPlaying);
        }

        [Fact]
        public void RainPlaysItsAmbientTrackAtTheWeathersStrength()
        {
            // What the weather machine does on a transition to rain.
            var rain = Addressables.LoadAssetAsync<Moonfrost.Climates.Weather>("Moonfrost/World/Weather/Rain").WaitForCompletion();
            rain.Enable();
            EngineLoop.Frames(2);
            // The strength is set two frames after enabling, and the ambient rain source must then
            // use it as its volume.
            rain.SetStrength(0.5f);
            AudioSource track = Find("AudioConfig(Clone)/AmbientAudio/Rain").GetComponent<AudioSource>();
            Assert.True(track.isPlaying);
            Assert.Equal("Rain", track.clip.name);
            Assert.Equal(0.5f, track.volume);
            rain.Disable();
        }

        [Fact]
        public void OfflineTheAnalyticsServiceLogsTheGameEventsWithoutSendingThem()
        {
            // The expected log line names the Watering Can, so in a new session slot 1 holds it.
            // The tile at x 1, z 0 is its target.
            Assert.True(InputAction.Find("Player/Hotbar1").Perform());
            EngineLoop.Frames(1);
            Point(1f, 0f);
            Assert.True(InputAction.Find("Player/Use").Perform());
            EngineLoop.Frames(30);

            Assert.Contains("ANX event \"toolUsed\", parameters = \"(itemName, Watering Can),(actionResult, True)\"", _log);
            // No logged line may start with the analytics prefix.
            Assert.DoesNotContain(_log, line => line.StartsWith("[Analytics]"));
        }

        [Fact]
        public void TheDebugLabelsNameTheEnvironmentAndVersionAndTheTimeHotkeysScaleTime()
        {
            Assert.Equal("Environment : offline", Text("DebugLabels(Clone)/Environment"));
            Assert.Equal(Application.version, Text("DebugLabels(Clone)/Version"));
            UnityEngine.Input.PressKey(KeyCode.F1);
            EngineLoop.Frames(1);
            Assert.Equal(2f, Time.timeScale);
            UnityEngine.Input.PressKey(KeyCode.F2);
            EngineLoop.Frames(1);
            Assert.Equal(1f, Time.timeScale);
        }

        /// <summary>
        /// Pops pages until only the root is left, so the call works whatever page a test left
        /// open, then opens page and finds label. A link label opens its own page, where the cell
        /// labelled argument is pressed; any other cell is given argument directly, such as an
        /// on/off value. Calls with two or three strings bind here rather than to the base Press,
        /// because C# prefers the applicable methods of the derived class.
        /// </summary>
        private static void Press(string page, string label, string argument = null)
        {
            DebugSheet sheet = DebugSheet.Instance;
            while (sheet.Pages.Count > 1)
            {
                sheet.PopPage(true);
            }
            sheet.CurrentPage.FindCell(page).Press();
            EngineLoop.Frames(3);
            DebugCell cell = sheet.CurrentPage.FindCell(label);
            if (cell.Kind == "PageLink")
            {
                cell.Press();
                EngineLoop.Frames(5);
                sheet.CurrentPage.FindCell(argument).Press();
            }
            else
            {
                cell.Press(argument);
            }
            EngineLoop.Frames(1);
        }
    }
}
