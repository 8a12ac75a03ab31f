/*
 * Boots the game from the Boot addressable prefab and checks what is registered on
 * ServiceLocator.Active at two points: once the start screen shows, and once Play Offline has
 * loaded a map. The second test then goes through the infographic and character selection step by
 * step, instead of calling StartSession, so that each step can be asserted. Finally it checks
 * where the character spawns and what the camera follows.
 */
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using StartScreenView = Moonfrost.UI.Screens.StartScreen.StartScreen;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class StartTests : PlaySession
    {
        [Fact]
        public void BootPrefabRegistersTheBootServicesAndShowsTheStartScreen()
        {
            // Boot returns only once both the start screen and the debugging menu service exist,
            // so the checks below run after that point.
            StartScreenView startScreen = Boot().GetComponent<StartScreenView>();

            Assert.True(startScreen.gameObject.activeInHierarchy);
            ServiceLocator services = ServiceLocator.Active;
            // Each check relies on Get returning null for a type that is not registered. The
            // MapLoader wait in the next test also assumes this through its null-conditional.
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
            StartScreenView startScreen = Boot().GetComponent<StartScreenView>();
            Button playOffline = startScreen.transform.Find("EmailInput/PlayOfflineButton").GetComponent<Button>();

            // The button's listeners are invoked directly, without the frame that Click would run.
            // RunUntil then steps frames until a map is chosen.
            playOffline.onClick.Invoke();
            RunUntil(() => ServiceLocator.Active.Get<MapLoader>()?.MapToUse != null);
            EngineLoop.Frames(30);

            ServiceLocator services = ServiceLocator.Active;
            // Thirty frames later, the session must be on the map with id Farm, with its gameplay
            // services registered.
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

            // The infographic is found by component type rather than by path. Click presses its
            // child button and runs one frame.
            Click(Object.FindObjectOfType<Moonfrost.UI.Screens.Infographic.InfographicScreen>().transform, "CloseButton");
            RunUntil(() => Object.FindObjectOfType<Moonfrost.UI.Screens.CharacterSelection.UICharacterSelectionView>() != null);
            Transform selection = Object.FindObjectOfType<Moonfrost.UI.Screens.CharacterSelection.UICharacterSelectionView>().transform;
            Click(selection, "Characters/Farmer");
            Click(selection, "ConfirmButton");
            var characterMaster = services.Get<Moonfrost.Character.CharacterMaster>();
            // The character object appears some frames after confirmation, and ten more frames
            // pass before the checks.
            RunUntil(() => characterMaster.CharacterGameObject != null);
            EngineLoop.Frames(10);

            Assert.True(characterMaster.CharacterGameObject.activeInHierarchy);
            // Positions are compared exactly: the spawned character must stand on the map's spawn
            // point with no offset.
            Assert.Equal(services.Get<MapLoader>().MapToUse.MapObjectHosts.SpawnPoint.position, characterMaster.CharacterGameObject.transform.position);
            // Assert.Same compares references, so the camera must follow this very transform.
            Assert.Same(characterMaster.CharacterGameObject.transform, services.Get<Moonfrost.CameraService.CameraSystem>().GetCameraTarget());
        }
    }
}
