/*
 * Two-stage startup: ApplyGlobalSettings sets process-wide engine, culture and random state, and
 * SetupServices then builds the service locator and registers the game's services one at a time.
 * Each registration is awaited before the next starts, so they complete in the listed order.
 * ServiceLocator.Create must run before any registration, because every later call goes through
 * ServiceLocator.Active.
 */
using System.Globalization;
using UnityEngine;
using CALVAREN.RandomChoice;
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.Items.Data;
using Moonfrost.Tracking;
using Moonfrost.Game;
using Moonfrost.ServiceManagement.Gameplay;
using Moonfrost.Network;
using Moonfrost.SaveSystem;
using Moonfrost.FTUE;
using Moonfrost.UI;
using Moonfrost.Services.Gameplay;
using Moonfrost.AudioSystem;
using Moonfrost.Input;
using Moonfrost.VFX;
using Moonfrost.Services;
using Moonfrost.Services.Steam;
using Moonfrost.SceneManagement;
using Moonfrost.Configurations;
using Moonfrost.PlayerData;
using Moonfrost.Dialogue;

namespace Moonfrost.ServiceManagement.Boot
{
    public static class BootSetup
    {
        public static void ApplyGlobalSettings(int seed)
        {
            // Routes exceptions from UniTasks that nobody awaited to the Unity console.
            UniTaskScheduler.UnobservedTaskException += exception => Debug.LogException(exception);
            
            LeanTween.init(500);
            // Caps rendering at the current display's refresh rate.
            Application.targetFrameRate = Screen.currentResolution.refreshRate;
            // Invariant culture on the current thread and on all new threads keeps number and date
            // formatting the same on every machine. Text parsing such as long.Parse in the
            // localized string serializer depends on this.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Time.timeScale = 1f;
            
            // A negative seed leaves Unity's random generator unseeded, while SeededRandom still
            // receives the value as given.
            if(seed > -1)
                UnityEngine.Random.InitState(seed);
            SeededRandom.InitDefaultSeed(seed);
            SeededRandom.InitRealtimeSeed();

            ItemDataService.InsertClientTypes();
            ClientApplicationContext.Run();
        }
        
        public static async UniTask SetupServices()
        {
            ServiceLocator.Create();
            // These three installers run in this order, before any service is registered on
            // ServiceLocator.Active.
            await new MonoApplicationCallbacksInitializer().InstallServices();
            await new CoroutineManagerInitializer().InstallServices();
            await new DataLoaderInitializer().InstallServices();

            await ServiceLocator.Active.Register(new SteamSessionService());
            await ServiceLocator.Active.Register(new SceneManagerService());
            await ServiceLocator.Active.Register(new GraphicsConfigService());
            await ServiceLocator.Active.Register(new PhysicsConfigService());
            await ServiceLocator.Active.Register(new EventBus());
            await ServiceLocator.Active.Register(new InputManager());
            await ServiceLocator.Active.Register(new AudioManager());
            await ServiceLocator.Active.Register(new ClientSettings());
            await ServiceLocator.Active.Register(new NetworkService());
            await ServiceLocator.Active.Register(new SaveManager());
            await ServiceLocator.Active.Register(new FTUEManager());
            await ServiceLocator.Active.Register(new UIManager());
            await ServiceLocator.Active.Register(new VFXSystemInitializer());
            await ServiceLocator.Active.Register(new GameplayServiceManager());
            await ServiceLocator.Active.Register(new EndOfEventManager());
            await ServiceLocator.Active.Register(new DialogueManagerService());
            await ServiceLocator.Active.Register(new AnalyticsService());
            await ServiceLocator.Active.Register(new Moonfrost.Debugging.DebuggingMenuService());
        }
    }
}
