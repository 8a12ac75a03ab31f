using System;
using System.IO;
using Moonfrost.Network;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.ServiceManagement.Boot;
using Moonfrost.Services.Gameplay;
using Moonfrost.UI;
using UnityEngine;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class BuildModeServiceTests : IDisposable
    {
        private readonly string _saves = Path.Combine(Path.GetTempPath(), "moonfrost-buildmode-" + Guid.NewGuid().ToString("N"));

        public BuildModeServiceTests()
        {
            Application.persistentDataPath = _saves; // a new player's empty save
            ClientApplicationContext.Run();
            PlayerLoopRunner.InstallContext(); // the boot's awaits resume on the player loop, not on the test runner's context
            EngineLoop.Run(BootSetup.SetupServices());
            ServiceLocator.Active.Get<NetworkService>().SetGameOffline();
            var gameplay = ServiceLocator.Active.Get<GameplayServiceManager>();
            EngineLoop.Run(gameplay.StartGameplaySessionAsync(new GameplaySessionData(gameplay.GameplayConfig.DefaultMap), null));
            EngineLoop.Frames(1);
            ServiceLocator.Active.Get<PlayerProfile>().AvatarId = "Farmer"; // as the character selection does
            EngineLoop.Run(gameplay.LoadCharacter());
        }

        public void Dispose()
        {
            ServiceLocator.Active.DestroyAll();
            EngineLoop.Frames(1);
            Directory.Delete(_saves, true);
        }

        [Fact]
        public void EnteringAndLeavingBuildModeSwapsTheInputAndClearsTheSession()
        {
            var buildMode = ServiceLocator.Active.Get<BuildModeService>();
            var states = new System.Collections.Generic.List<bool>();
            buildMode.OnBuildModeStateChanged += states.Add;
            var host = ServiceLocator.Active.Get<UIManager>().LoadScreen(buildMode.BuildConfig.PlacementControlsHostScreen, null);

            buildMode.EnterBuildMode(host);
            EngineLoop.Frames(2);
            Assert.True(buildMode.isInBuildMode);
            Assert.False(buildMode.CanAccessBuildMode());

            buildMode.ExitBuildMode();
            EngineLoop.Frames(2);
            Assert.False(buildMode.isInBuildMode);
            Assert.Empty(buildMode.SessionTracker.GetAddedFloors());
            Assert.Equal(new[] { true, false }, states);
        }
    }
}
