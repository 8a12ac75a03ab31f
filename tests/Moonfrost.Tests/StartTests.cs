using System;
using System.IO;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using StartScreenView = Moonfrost.UI.Screens.StartScreen.StartScreen;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class StartTests : IDisposable
    {
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "moonfrost-start-" + Guid.NewGuid().ToString("N"));

        public StartTests()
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

        private static void RunUntil(Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                PlayerLoopRunner.RunFrame();
            }
            Assert.True(done(), "not reached in " + maxFrames + " frames");
        }

        private static StartScreenView Boot()
        {
            GameObject boot = Addressables.LoadAssetAsync<GameObject>("Moonfrost/Boot").WaitForCompletion();
            Object.Instantiate(boot);
            RunUntil(() => ServiceLocator.Active?.Get<Moonfrost.Debugging.DebuggingMenuService>() != null
                           && Object.FindObjectOfType<StartScreenView>() != null);
            return Object.FindObjectOfType<StartScreenView>();
        }

        [Fact]
        public void BootPrefabRegistersTheBootServicesAndShowsTheStartScreen()
        {
            StartScreenView startScreen = Boot();

            Assert.True(startScreen.gameObject.activeInHierarchy);
            ServiceLocator services = ServiceLocator.Active;
            Assert.NotNull(services.Get<CoroutineManager>());
            Assert.NotNull(services.Get<Moonfrost.Items.Data.ItemDataService>());
            Assert.NotNull(services.Get<Moonfrost.Services.Steam.SteamSessionService>());
            Assert.NotNull(services.Get<Moonfrost.SceneManagement.SceneManagerService>());
            Assert.NotNull(services.Get<GraphicsConfigService>());
            Assert.NotNull(services.Get<Moonfrost.Configurations.PhysicsConfigService>());
            Assert.NotNull(services.Get<EventBus>());
            Assert.NotNull(services.Get<Moonfrost.Input.InputManager>());
            Assert.NotNull(services.Get<Moonfrost.AudioSystem.AudioManager>());
            Assert.NotNull(services.Get<Moonfrost.PlayerData.ClientSettings>());
            Assert.NotNull(services.Get<Moonfrost.Network.NetworkService>());
            Assert.NotNull(services.Get<Moonfrost.SaveSystem.SaveManager>());
            Assert.NotNull(services.Get<Moonfrost.FTUE.FTUEManager>());
            Assert.NotNull(services.Get<Moonfrost.UI.UIManager>());
            Assert.NotNull(services.Get<Moonfrost.VFX.VFXSystemInitializer>());
            Assert.NotNull(services.Get<GameplayServiceManager>());
            Assert.NotNull(services.Get<EndOfEventManager>());
            Assert.NotNull(services.Get<Moonfrost.Dialogue.DialogueManagerService>());
            Assert.NotNull(services.Get<Moonfrost.Tracking.AnalyticsService>());
        }

        [Fact]
        public void PlayOfflineStartsASessionOnTheDefaultMapAndSpawnsTheChosenCharacter()
        {
            StartScreenView startScreen = Boot();
            Button playOffline = startScreen.transform.Find("EmailInput/PlayOfflineButton").GetComponent<Button>();

            playOffline.onClick.Invoke();
            RunUntil(() => ServiceLocator.Active.Get<MapLoader>()?.MapToUse != null);
            EngineLoop.Frames(30);

            ServiceLocator services = ServiceLocator.Active;
            Assert.Equal("Farm", services.Get<MapLoader>().MapToUse.InfoMap.Id);
            Assert.NotNull(services.Get<Moonfrost.PlayerData.PlayerProfile>());
            Assert.NotNull(services.Get<Moonfrost.Crafting.Workers.Progress.CraftingProgressManager>());
            Assert.NotNull(services.Get<Moonfrost.PlayerData.Goals.GoalService>());
            Assert.NotNull(services.Get<WorldState>());
            Assert.NotNull(services.Get<DayNightManager>());
            Assert.NotNull(services.Get<Moonfrost.Climates.WeatherMachine>());
            Assert.NotNull(services.Get<Moonfrost.CameraService.CameraSystem>());
            Assert.NotNull(services.Get<Moonfrost.Character.CharacterMaster>());
            Assert.NotNull(services.Get<Moonfrost.Creatures.WildlifeService>());
            Assert.NotNull(services.Get<Moonfrost.Creatures.DomesticAnimalService>());
            Assert.NotNull(services.Get<BuildModeService>());

            Click(Object.FindObjectOfType<Moonfrost.UI.Screens.Infographic.InfographicScreen>().transform, "CloseButton");
            RunUntil(() => Object.FindObjectOfType<Moonfrost.UI.Screens.CharacterSelection.UICharacterSelectionView>() != null);
            Transform selection = Object.FindObjectOfType<Moonfrost.UI.Screens.CharacterSelection.UICharacterSelectionView>().transform;
            Click(selection, "Characters/Farmer");
            Click(selection, "ConfirmButton");
            var characterMaster = services.Get<Moonfrost.Character.CharacterMaster>();
            RunUntil(() => characterMaster.CharacterGameObject != null);
            EngineLoop.Frames(10);

            Assert.True(characterMaster.CharacterGameObject.activeInHierarchy);
            Assert.Equal(services.Get<MapLoader>().MapToUse.MapObjectHosts.SpawnPoint.position, characterMaster.CharacterGameObject.transform.position);
            Assert.Same(characterMaster.CharacterGameObject.transform, services.Get<Moonfrost.CameraService.CameraSystem>().GetCameraTarget());
        }

        private static void Click(Transform root, string path)
        {
            root.Find(path).GetComponent<Button>().onClick.Invoke();
            PlayerLoopRunner.RunFrame();
        }
    }
}
