#if MOONFROST_BUILDMODE
// Kept out until BuildModeService and what it calls (Map, PlayerProfile, UIManager, CameraSystem targeting,
// BootSetup) compile; build with -p:DefineConstants=MOONFROST_BUILDMODE to run it.
using System;
using Moonfrost.Services;
using Moonfrost.Services.Boot;
using Moonfrost.Services.Gameplay;
using Moonfrost.UI;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class BuildModeServiceTests : IDisposable
    {
        public BuildModeServiceTests()
        {
            ServiceLocator.Create();
            EngineLoop.Run(BootSetup.SetupServices());
            var gameplay = ServiceLocator.Active.Get<GameplayServiceManager>();
            EngineLoop.Run(gameplay.StartGameplaySessionAsync(new GameplaySessionData(gameplay.GameplayConfig.DefaultMap), null));
            EngineLoop.Run(gameplay.LoadCharacter());
        }

        public void Dispose()
        {
            ServiceLocator.Active.DestroyAll();
            EngineLoop.Frames(1);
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
#endif
