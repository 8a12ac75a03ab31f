using System;
using System.IO;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class PlayerUseTests : IDisposable
    {
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "moonfrost-use-" + Guid.NewGuid().ToString("N"));

        public PlayerUseTests()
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
        public void TheMoveActionWalksTheCharacterAndUseWithTheHoeTillsThePointedTile()
        {
            Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Moonfrost/Boot").WaitForCompletion());
            RunUntil(() => GameObject.Find("StartScreen(Clone)") != null);
            Click("StartScreen(Clone)/EmailInput/PlayOfflineButton");
            RunUntil(() => GameObject.Find("InfographicScreen(Clone)") != null);
            Click("InfographicScreen(Clone)/CloseButton");
            RunUntil(() => GameObject.Find("CharacterSelection(Clone)") != null);
            Click("CharacterSelection(Clone)/Characters/Farmer");
            Click("CharacterSelection(Clone)/ConfirmButton");
            var characterMaster = ServiceLocator.Active.Get<Moonfrost.Character.CharacterMaster>();
            RunUntil(() => characterMaster.CharacterGameObject != null);
            EngineLoop.Frames(30);
            Vector3 start = characterMaster.CharacterGameObject.transform.position;

            InputAction move = InputAction.Find("Player/Move");
            Assert.True(move.Press(new Vector2(1f, 0f)));
            EngineLoop.Frames(30);
            move.Release();
            Assert.True(Vector3.Distance(start, characterMaster.CharacterGameObject.transform.position) > 0.1f);

            Assert.True(InputAction.Find("Player/Hotbar2").Perform());
            EngineLoop.Frames(1);
            Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(1f, 0f, 0f));
            Mouse.current.position.value = new Vector2(screen.x, screen.y);
            InputAction.Find("Player/Point").Press(new Vector2(screen.x, screen.y));
            EngineLoop.Frames(1);
            Assert.True(InputAction.Find("Player/Use").Perform());
            EngineLoop.Frames(30);

            Transform statusItems = ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.StatusItems;
            Assert.NotNull(statusItems.Find("TilledSoil(Clone)"));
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
