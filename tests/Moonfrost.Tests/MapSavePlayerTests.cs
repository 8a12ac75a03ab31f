using System;
using System.IO;
using System.Linq;
using Moonfrost.Character;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityDebugSheet.Runtime.Core.Scripts;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Moonfrost.Tests
{
    // The map and save jobs driven as the player does; quitting and starting again happen in one process.
    [Collection("ServiceLocator")]
    public sealed class MapSavePlayerTests : IDisposable
    {
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "moonfrost-saveplay-" + Guid.NewGuid().ToString("N"));
        private string SaveFolder => Path.Combine(_dataPath, "default0");

        public MapSavePlayerTests()
        {
            Directory.CreateDirectory(_dataPath);
            Application.persistentDataPath = _dataPath;
            PlayerLoopRunner.InstallContext();
        }

        public void Dispose()
        {
            ServiceLocator.Active?.DestroyAll();
            PlayerLoopRunner.DestroyAll();
            EngineLoop.Frames(1);
            Directory.Delete(_dataPath, true);
        }

        [Fact]
        public void QuitSavesTheTilledTileThePlantedSeedAndThePositionAndTheNextStartRestoresThem()
        {
            StartOffline(firstTime: true);
            Use("Player/Hotbar2", 1f, 0f);
            Use("Player/Hotbar3", 1f, 0f);
            InputAction move = InputAction.Find("Player/Move");
            move.Press(new Vector2(1f, 0f));
            EngineLoop.Frames(30);
            move.Release();
            EngineLoop.Frames(5);
            Vector3 position = Character.transform.position;
            Assert.True(Vector3.Distance(position, ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.SpawnPoint.position) > 0.1f);
            Application.Quit();

            StartOffline(firstTime: false);
            Assert.Null(GameObject.Find("InfographicScreen(Clone)")); // the first-time flag came back
            Assert.True(Vector3.Distance(position, Character.transform.position) < 0.01f);
            Map map = ServiceLocator.Active.Get<MapLoader>().MapToUse;
            Assert.NotNull(map.MapObjectHosts.StatusItems.Find("TilledSoil(Clone)"));
            Assert.NotNull(map.MapObjectHosts.Items.Find("CarrotSprout_Plant(Clone)"));
        }

        [Fact]
        public void TheSavePagesClearErasesTheSaveAndTheNextStartBeginsAgain()
        {
            StartOffline(firstTime: true);
            Application.Quit();
            Assert.Equal(3, Directory.GetFiles(SaveFolder, "*.moonsave").Length);

            StartOffline(firstTime: false);
            Press("Save");
            Press("Clear Save Data");
            Assert.Empty(Directory.GetFiles(SaveFolder));
            Application.Quit();
            Assert.Empty(Directory.GetFiles(SaveFolder));

            Boot();
            RunUntil(() => GameObject.Find("InfographicScreen(Clone)") != null);
        }

        [Fact]
        public void InteractingWithTheCaveEntranceChangesToTheCaveAndItsExitLeadsBack()
        {
            StartOffline(firstTime: true);
            MapLoader loader = ServiceLocator.Active.Get<MapLoader>();

            PointAt(6f, 0f);
            InputAction.Find("Player/Interact").Perform();
            RunUntil(() => loader.MapToUse != null && loader.MapToUse.InfoMap.Id == "Cave" && loader.MapToUse.MapObjectHosts.Items.Find("CaveExit_World(Clone)") != null);
            EngineLoop.Frames(1);
            Assert.Null(GameObject.Find("Farm(Clone)"));

            EngineLoop.Frames(60);
            PointAt(1f, 1f);
            InputAction.Find("Player/Interact").Perform();
            RunUntil(() => loader.MapToUse != null && loader.MapToUse.InfoMap.Id == "Farm");
        }

        private static GameObject Character => ServiceLocator.Active.Get<CharacterMaster>().CharacterGameObject;

        private static void Boot()
        {
            Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Moonfrost/Boot").WaitForCompletion());
            RunUntil(() => GameObject.Find("StartScreen(Clone)") != null);
            Click("StartScreen(Clone)/EmailInput/PlayOfflineButton");
        }

        private static void StartOffline(bool firstTime)
        {
            Boot();
            if (firstTime)
            {
                RunUntil(() => GameObject.Find("InfographicScreen(Clone)") != null);
                Click("InfographicScreen(Clone)/CloseButton");
                RunUntil(() => GameObject.Find("CharacterSelection(Clone)") != null);
                Click("CharacterSelection(Clone)/Characters/Farmer");
                Click("CharacterSelection(Clone)/ConfirmButton");
            }
            RunUntil(() => ServiceLocator.Active.Get<CharacterMaster>()?.CharacterGameObject != null);
            EngineLoop.Frames(30);
        }

        private static void Use(string hotbar, float x, float z)
        {
            InputAction.Find(hotbar).Perform();
            EngineLoop.Frames(1);
            PointAt(x, z);
            InputAction.Find("Player/Use").Perform();
            EngineLoop.Frames(30);
        }

        private static void PointAt(float x, float z)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(x, 0f, z));
            Mouse.current.position.value = new Vector2(screen.x, screen.y);
            InputAction.Find("Player/Point").Press(new Vector2(screen.x, screen.y));
            EngineLoop.Frames(1);
        }

        private static void Press(string label)
        {
            DebugSheet.Instance.CurrentPage.Cells.First(c => c.Label == label).Press();
            EngineLoop.Frames(1);
        }

        private static void RunUntil(Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                PlayerLoopRunner.RunFrame();
            }
            Assert.True(done(), "not reached in " + maxFrames + " frames");
        }

        private static void Click(string path)
        {
            GameObject.Find(path.Substring(0, path.IndexOf('/'))).transform.Find(path.Substring(path.IndexOf('/') + 1)).GetComponent<Button>().onClick.Invoke();
            PlayerLoopRunner.RunFrame();
        }
    }
}
