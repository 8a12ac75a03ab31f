/*
 * Sets up and starts a gameplay session. Initialize loads the gameplay config and looks up the UI
 * manager. StartGameplaySessionAsync then registers the in-game services in dependency order.
 * After that it loads save data, the player profile, the first map and, when an avatar is set, the
 * character. Progress is reported at fixed milestones, and the map loader fills in reports between
 * them.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Climates;
using Moonfrost.Creatures;
using Moonfrost.Crafting.Workers.Progress;
using Moonfrost.Data.DataLoading;
using Moonfrost.PlayerData;
using Moonfrost.PlayerData.Goals;
using Moonfrost.SaveSystem;
using Moonfrost.ServiceManagement.Gameplay;
using Moonfrost.Tracking;
using Moonfrost.UI;
using Moonfrost.WorldMap;
using Moonfrost.Character;
using System;
using Moonfrost.CameraService;
using Object = UnityEngine.Object;

namespace Moonfrost.Services.Gameplay
{
    /// <summary>
    /// Gameplay Services are the services that should only be in Game
    /// They need to be nullified when going back to menu.
    /// They are setup after pressing Start with a character and when in menus
    /// </summary>
    public class GameplayServiceManager : IGameService
    {
        const string kGameplayConfigAddress = "Moonfrost/Config/GameplayConfig";
        GameplayConfig _gameplayConfig;
        UIManager _uiManager;
        
        public string Name => "GameplaySessionManager";
        public GameplayConfig GameplayConfig => _gameplayConfig;
        
        public void Initialize(Action<bool> callback)
        {
            var dataLoader = new SimpleConfigSODataLoader<GameplayConfig>();
            // The config is loaded synchronously, so it is ready when the callback fires.
            _gameplayConfig = dataLoader.Get(kGameplayConfigAddress);
            _uiManager = ServiceLocator.Active.Get<UIManager>();
            callback?.Invoke(true);
        }

        public void Destroy()
        {
            
        }
        
        public async UniTask StartGameplaySessionAsync(GameplaySessionData sessionData, IProgress<float> progress)
        {
            await SetupGameplayServices(_gameplayConfig, progress);
            // All services are registered before StartGameplay, which fetches SaveManager,
            // PlayerProfile, MapLoader and CameraSystem from the locator.
            await StartGameplay(sessionData, progress);
        }
        
        public async UniTask LoadCharacter()
        {
            var characterMaster = ServiceLocator.Active.Get<CharacterMaster>();
            // SetupMaster runs before the camera is aimed at CharacterGameObject, and the yield
            // lets one frame pass before callers continue.
            characterMaster.SetupMaster();
            
            ServiceLocator.Active.Get<CameraSystem>().SetCameraTarget(characterMaster.CharacterGameObject);
            await UniTask.Yield();
        }

        async UniTask SetupGameplayServices(GameplayConfig gameplayConfig, IProgress<float> progress)
        {
            // --- BASE SERVICES ---
            // Player Profile dependency for all gameplay related (current save file)
            var playerProfile = new PlayerProfile();
            // PlayerProfile is registered first, because CraftingProgressManager takes it in its
            // constructor and BuildModeService reads its BuildInventory.
            await ServiceLocator.Active.Register(playerProfile);

            var craftingProgressManager = new CraftingProgressManager(playerProfile);
            await ServiceLocator.Active.Register(craftingProgressManager);
            
            var goalService = new GoalService();
            await ServiceLocator.Active.Register(goalService);
            
            // Setup NEW WorldState - Contains number of falling leaves to persist between seasons
            var worldState = Object.Instantiate(gameplayConfig.WorldState);
            await ServiceLocator.Active.Register(worldState);

            // Setup NEW Sun - Contains time of day relative to the terrain rotation
            var dayNight = Object.Instantiate(gameplayConfig.DayNightManager);
            await ServiceLocator.Active.Register(dayNight);
            
            // Setup MapLoader - Loads your home map.
            var mapLoader = new MapLoader();
            await ServiceLocator.Active.Register(mapLoader);

            var weatherMachine = Object.Instantiate(gameplayConfig.WeatherMachine);
            await ServiceLocator.Active.Register(weatherMachine);

            var cameraSystem = new CameraSystem();
            await ServiceLocator.Active.Register(cameraSystem);
            // The progress milestones are 0.07 after the camera system, 0.1 once all services are
            // registered, 0.15 after save and profile data, and 0.9 before analytics start.
            progress?.Report(0.07f);
            
            CharacterSystemInitializer characterSystemInitializer = new CharacterSystemInitializer();
            // Character services are installed through the initializer rather than registered
            // directly here.
            await characterSystemInitializer.InstallServices();

            var wildlifeService = new WildlifeService();
            await ServiceLocator.Active.Register(wildlifeService);
            
            var domesticAnimalService = new DomesticAnimalService();
            await ServiceLocator.Active.Register(domesticAnimalService);
            
            // Orchestrates Build Mode
            var buildMode = new BuildModeService();
            // BuildModeService is registered last, after PlayerProfile, whose BuildInventory it
            // reads when it initialises.
            await ServiceLocator.Active.Register(buildMode);
            
            progress?.Report(0.1f);
        }
        
        async UniTask StartGameplay(GameplaySessionData sessionData, IProgress<float> progress)
        {
            var saveManager = ServiceLocator.Active.Get<SaveManager>();
            // Save data is loaded before the profile loads player data.
            saveManager.LoadSaveData();

            var playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
            await playerProfile.LoadPlayerData();
            
            progress?.Report(0.15f);
            
            // Load first map
            var mapLoader = ServiceLocator.Active.Get<MapLoader>();
            // The map loader gets the same progress reporter, so it can report its own values
            // between the 0.15 and 0.9 milestones.
            await mapLoader.StartLoadFirstMap(sessionData.MapToLoad, null, progress);
            
            // With no avatar id the character is not loaded, but the camera start position is
            // still set.
            if(!string.IsNullOrEmpty(playerProfile.AvatarId))
            {
                await LoadCharacter();
            }

            var cameraSystem = ServiceLocator.Active.Get<CameraSystem>();
            cameraSystem.SetCameraStartPosition();
            
            // The save loop starts only after the map and the character have loaded.
            saveManager.StartSaveLoop();
            
            progress?.Report(0.9f);
            
            // Start sending analytics from queue
            var analyticsService = ServiceLocator.Active.Get<AnalyticsService>();
            // Analytics sending starts last, after progress reaches 0.9.
            await analyticsService.StartSendAnalytics();
        }
    }
}
