using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Moonfrost.Character;
using Moonfrost.Services;
using TMPro;
using UnityDebugSheet.Runtime.Core.Scripts;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Moonfrost.Tests
{
    /// <summary>A game played as the player does, in a data folder of its own: boot, play offline, the Farmer; clicks, keys, the pointer.</summary>
    public abstract class PlaySession : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so saves never carry over from one test to the
        /// next.
        /// </summary>
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "moonfrost-play-" + Guid.NewGuid().ToString("N"));

        protected PlaySession()
        {
            Directory.CreateDirectory(_dataPath);
            // This is set before boot so that everything the game writes lands in the test folder.
            Application.persistentDataPath = _dataPath;
            // Frames pumped by the constructor and the tests run in this context.
            PlayerLoopRunner.InstallContext();
            // The wandering creatures and the weather roll the engine's random: one sequence a test, the same each run.
            UnityEngine.Random.InitState(1);
            // The wildlife service picks the rabbit's spawn tile with CALVAREN's list extension, whose System.Random is unseeded.
            typeof(CALVAREN.RandomChoice.CollectionExtensions).GetField("Random", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new System.Random(1));
        }

        public virtual void Dispose()
        {
            // Quit runs before the folder is deleted, so nothing is still writing into it.
            Quit();
            Directory.Delete(_dataPath, true);
        }

        protected CharacterMaster Master { get; private set; }

        protected static void Quit()
        {
            // Active is null when no boot happened.
            ServiceLocator.Active?.DestroyAll();
            PlayerLoopRunner.DestroyAll();
            // One frame lets the destroyed objects actually go away before the next test.
            EngineLoop.Frames(1);
        }

        /// <summary>Instantiates Moonfrost/Boot and waits for the start screen; returns it.</summary>
        protected static Transform Boot()
        {
            Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Moonfrost/Boot").WaitForCompletion());
            // The debugging menu service is awaited too, because Press relies on the debug sheet.
            RunUntil(() => GameObject.Find("StartScreen(Clone)") != null && ServiceLocator.Active?.Get<Moonfrost.Debugging.DebuggingMenuService>() != null);
            return GameObject.Find("StartScreen(Clone)").transform;
        }

        protected static void PlayOffline()
        {
            Boot();
            Click("StartScreen(Clone)/EmailInput/PlayOfflineButton");
        }

        /// <summary>Closes the infographic, picks the Farmer and waits for the character, then runs <paramref name="frames"/> frames.</summary>
        protected void ChooseFarmer(int frames = 30)
        {
            RunUntil(() => GameObject.Find("InfographicScreen(Clone)") != null);
            Click("InfographicScreen(Clone)/CloseButton");
            RunUntil(() => GameObject.Find("CharacterSelection(Clone)") != null);
            Click("CharacterSelection(Clone)/Characters/Farmer");
            Click("CharacterSelection(Clone)/ConfirmButton");
            // Master is taken before the wait, and it is read until the character object exists.
            Master = ServiceLocator.Active.Get<CharacterMaster>();
            RunUntil(() => Master.CharacterGameObject != null);
            EngineLoop.Frames(frames);
        }

        protected void StartSession(int frames = 30)
        {
            PlayOffline();
            ChooseFarmer(frames);
        }

        protected static void RunUntil(Func<bool> done, int maxFrames = 3000)
        {
            // done is checked before every frame. The assert fails once maxFrames frames pass
            // without it.
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                PlayerLoopRunner.RunFrame();
            }
            Assert.True(done(), "not reached in " + maxFrames + " frames");
        }

        /// <summary>"Root(Clone)/child/path": the root object found by name, then the path under it.</summary>
        protected static Transform Find(string path) =>
            GameObject.Find(path.Substring(0, path.IndexOf('/')))?.transform.Find(path.Substring(path.IndexOf('/') + 1));

        protected static bool Active(string path) => Find(path)?.gameObject.activeInHierarchy == true;

        /// <summary>
        /// The result is null when the path is not found.
        /// </summary>
        protected static string Text(string path) => Find(path)?.GetComponent<TMP_Text>().text;

        protected static void Click(string path) => Click(Find(path));

        protected static void Click(Transform root, string path) => Click(root.Find(path));

        protected static void Click(Transform button)
        {
            // onClick is called directly, without the interactable state or a raycast. One frame
            // follows.
            button.GetComponent<Button>().onClick.Invoke();
            PlayerLoopRunner.RunFrame();
        }

        protected static void PointerDown(string path)
        {
            foreach (IPointerDownHandler handler in Find(path).GetComponents<IPointerDownHandler>())
            {
                // Each handler gets a new event on the current EventSystem.
                handler.OnPointerDown(new PointerEventData(EventSystem.current));
            }
            PlayerLoopRunner.RunFrame();
        }

        protected static void Perform(string action, int frames = 2)
        {
            Assert.True(InputAction.Find(action).Perform());
            EngineLoop.Frames(frames);
        }

        /// <summary>Moves the pointer over a world position (<paramref name="action"/>), runs a frame; returns the screen position.</summary>
        protected static Vector2 Point(Vector3 world, string action = "Player/Point")
        {
            // The z value of the screen point is dropped.
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            var position = new Vector2(screen.x, screen.y);
            // The mouse position is set as well as the action, so code that reads either one sees
            // the same point.
            Mouse.current.position.value = position;
            InputAction.Find(action).Press(position);
            EngineLoop.Frames(1);
            return position;
        }

        /// <summary>
        /// The point lies on the ground plane at y = 0.
        /// </summary>
        protected static Vector2 Point(float x, float z, string action = "Player/Point") => Point(new Vector3(x, 0f, z), action);

        /// <summary>Presses the debug sheet's cell <paramref name="label"/> on the current page once it is there.</summary>
        protected static void Press(string label, string argument = null, int frames = 1)
        {
            RunUntil(() => DebugSheet.Instance.CurrentPage.Cells.Any(c => c.Label == label));
            // The argument goes straight to the cell. A null argument means a plain press.
            DebugSheet.Instance.CurrentPage.Cells.First(c => c.Label == label).Press(argument);
            EngineLoop.Frames(frames);
        }
    }
}
