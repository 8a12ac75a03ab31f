/*
 * Tests GoalService with real data loaders and a profile that skips its own setup. The constructor
 * fills in the profile fields the goal service reads, registers the services and publishes a
 * phase-change event. It then runs 10 frames so that the goal track loads before any test runs.
 * One test checks that an event for a goal type other than the current goal does not add progress.
 * The other finishes the whole track with CompleteAll.
 */
using Moonfrost.PlayerData.Goals;
using Xunit;
using System;
using System.Collections.Generic;
using Moonfrost.Game;
using Moonfrost.Input;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.UI;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class GoalsTests : IDisposable
    {
        /// <summary>
        /// Item ids used only to build item accessors for the published events.
        /// </summary>
        private const string Wood = "f233a8f4362fe5c2fba429d6cc4fe2c0";
        private const string Chair = "f9c1350b35179490ed36a6a0dd6850db";

        // The profile as a fresh save leaves it, without its own Initialize (SaveManager, inventories).
        private sealed class FreshProfile : PlayerProfile, IGameService
        {
            string IGameService.Name => "Profile";
            void IGameService.Initialize(Action<bool> callback) => callback(true);
            void IGameService.Destroy() { }
        }

        private readonly FreshProfile _profile = new FreshProfile();
        private readonly GoalService _goals = new GoalService();
        private readonly EventBus _bus = new EventBus();
        private readonly List<GameEvent.QuestCompleted> _completed = new List<GameEvent.QuestCompleted>();
        private readonly ItemDataService _items;

        public GoalsTests()
        {
            // These fields are set here because this profile's Initialize fills in nothing. The
            // unlock lists start empty so that the test can see what finishing the track adds.
            _profile.GoalProgression = new GoalProgression(string.Empty);
            _profile.UnlockingData = new UnlockingData(string.Empty)
            {
                UnseenRecipes = new List<string>(), Doors = new List<string>(), WallSkins = new List<string>(), FloorSkins = new List<string>()
            };
            ClientApplicationContext.Run();
            ServiceLocator.Create();
            EngineLoop.Run(new CoroutineManagerInitializer().InstallServices());
            EngineLoop.Run(ServiceLocator.Active.Register(_bus));
            EngineLoop.Run(new DataLoaderInitializer().InstallServices());
            EngineLoop.Run(ServiceLocator.Active.Register(new InputManager()));
            EngineLoop.Run(ServiceLocator.Active.Register(new UIManager()));
            EngineLoop.Run(ServiceLocator.Active.Register(new GameplayServiceManager()));
            // Registered under PlayerProfile, so services that ask for PlayerProfile get this
            // instance.
            EngineLoop.Run(ServiceLocator.Active.Register<PlayerProfile>(_profile));
            EngineLoop.Run(ServiceLocator.Active.Register(_goals));
            _items = ServiceLocator.Active.Get<ItemDataService>();
            _bus.Subscribe<GameEvent.QuestCompleted>(_completed.Add);

            // The session starts: the track loads and the service listens for its first goal.
            _bus.Publish(new GameEvent.PhaseChangedEventArgs(true));
            EngineLoop.Frames(10);
        }

        public void Dispose()
        {
            ServiceLocator.Active.DestroyAll();
            EngineLoop.Frames(1);
        }

        private ClientItemAccessor Item(string id) => EngineLoop.Run(_items.GetItemAccessor(id));

        [Fact]
        public void TrackLoadsAndOnlyTheCurrentGoalsEventCounts()
        {
            Assert.Equal(4, _goals.TotalSteps);
            Assert.Equal(GoalType.Plant, _goals.Goal.Type);

            // The current goal is Plant, so a craft event and a pickup event leave progress at 0.
            _bus.Publish(new GameEvent.ItemCraftedEventArgs(Item(Chair), 1));
            _bus.Publish(new GameEvent.ItemPickedUpEventArgs(Item(Wood), 2));
            Assert.Equal(0, _goals.CurrentStepProgress);
        }

        [Fact]
        public void DebugCompleteAllRunsTheTrackToItsEnd()
        {
            _goals.CompleteAll();
            // Three frames let the completions go through the services before the checks.
            EngineLoop.Frames(3);

            Assert.Null(_goals.Goal);
            // One QuestCompleted per step, four in all, after which no goal is current.
            Assert.Equal(4, _completed.Count);
            // Finishing the track adds WoodenChairPair to the profile's unlocked recipes.
            Assert.Contains("WoodenChairPair", _profile.UnlockingData.Recipes);
        }
    }
}

