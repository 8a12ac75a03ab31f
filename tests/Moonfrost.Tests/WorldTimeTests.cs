/*
 * Tests the world clock without booting the game. Each test gets a new ServiceLocator with the
 * coroutine manager, the network service and the WorldState prefab registered, and time moves only
 * as frames are stepped. RunGameSeconds turns a span of game time into a number of frames.
 * SetTimestamp jumps the clock to just before an hour of interest, so only a few frames are
 * needed. The day/night manager is spawned only in the test that needs it.
 */
using System;
using System.Collections.Generic;
using Moonfrost.Network;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class WorldTimeTests : IDisposable
    {
        /// <summary>
        /// Seconds in a game hour, so 12 * HOUR - 60 is 11:59:00 of a game day.
        /// </summary>
        private const float HOUR = 3600f;
        private readonly List<GameObject> _spawned = new List<GameObject>();
        private readonly WorldState _world;

        public WorldTimeTests()
        {
            // GameplayServiceManager's order: the world state prefab, then the day/night prefab, registered in turn.
            ServiceLocator.Create();
            EngineLoop.Run(new CoroutineManagerInitializer().InstallServices());
            EngineLoop.Run(ServiceLocator.Active.Register(new NetworkService()));
            _world = Spawn<WorldState>("Moonfrost/Gameplay/WorldState");
            EngineLoop.Run(ServiceLocator.Active.Register(_world));
        }

        public void Dispose()
        {
            ServiceLocator.Active.DestroyAll();
            // Object.Destroy takes effect at the end of a frame, so one frame runs before the next
            // test builds its own state.
            _spawned.ForEach(UnityEngine.Object.Destroy);
            EngineLoop.Frames(1);
        }

        /// <summary>
        /// Loads the prefab synchronously, instantiates it, records the instance for Dispose and
        /// returns its component of type T, or null if it has none.
        /// </summary>
        private T Spawn<T>(string address) where T : Component
        {
            GameObject prefab = Addressables.LoadAssetAsync<GameObject>(address).WaitForCompletion();
            GameObject instance = UnityEngine.Object.Instantiate(prefab);
            _spawned.Add(instance);
            return instance.GetComponent<T>();
        }

        /// <summary>
        /// Divides game seconds by the game-to-real ratio and by the frame step, then rounds up so
        /// at least the requested span passes. For example, with a ratio of 60 and a step of 0.02
        /// s, 30 game minutes give 1800 / 60 / 0.02 = 1500 frames.
        /// </summary>
        private static void RunGameSeconds(float seconds) =>
            EngineLoop.Frames(Mathf.CeilToInt(seconds / WorldState.RealtimeToGametime / PlayerLoopRunner.FrameStep));

        [Fact]
        public void ClockStartsAtTheConfiguredHourAdvancesWithGameTimeAndRollsOverTheDay()
        {
            // The prefab starts the clock at 08:00, so 30 game minutes later TotalMinutes is 8 *
            // 60 + 30 = 510.
            Assert.Equal(8, _world.Timestamp.Hour);
            Assert.Equal(60f, _world.RTToGT); // 24 real minutes per game day

            RunGameSeconds(30 * 60);
            Assert.Equal(8 * 60 + 30, _world.Timestamp.TotalMinutes);

            // Ten game seconds before midnight of day 4, so 20 more seconds cross into day 5 at
            // hour 0.
            _world.SetTimestamp(new GameTimestamp { Day = 4, Seconds = 24 * HOUR - 10 });
            RunGameSeconds(20);
            Assert.Equal(5UL, _world.DayNumber);
            Assert.Equal(0, _world.Timestamp.Hour);
        }

        [Fact]
        public void TimedEventFiresOnceAtItsHourAndAgainTheNextDay()
        {
            var noon = Addressables.LoadAssetAsync<TimedEvent>("Moonfrost/World/TimedEvents/Noon").WaitForCompletion();
            var fired = new List<GameTimestamp>();
            // Set to 11:59:00 on day 1. Fifty seconds reach 11:59:50 with no call; the next 30
            // minutes cross noon exactly once, recorded at minute 720.
            _world.SetTimestamp(new GameTimestamp { Day = 1, Seconds = 12 * HOUR - 60 });
            _world.SubscribeToEvent(noon, e => fired.Add(_world.Timestamp));

            RunGameSeconds(50);
            Assert.Empty(fired);
            RunGameSeconds(30 * 60);
            Assert.Single(fired);
            Assert.Equal(12 * 60, fired[0].TotalMinutes);

            _world.SetTimestamp(new GameTimestamp { Day = 1, Seconds = 24 * HOUR - 10 });
            RunGameSeconds(20); // midnight re-arms the day's events
            // Day 2 at 11:59. Two minutes cross noon again, so the event fires a second time and
            // the recorded day is 2.
            _world.SetTimestamp(new GameTimestamp { Day = 2, Seconds = 11 * HOUR + 59 * 60 });
            RunGameSeconds(2 * 60);
            Assert.Equal(2, fired.Count);
            Assert.Equal(2UL, fired[1].Day);
        }

        [Fact]
        public void OneShotTimerExpiresAfterItsGameHours()
        {
            var hourTimer = new Timer(false, null, 1f, false, false, string.Empty);
            TimedEvent expiredWith = null;
            bool expired = false;
            GameTimestamp start = hourTimer.Start(e => { expired = true; expiredWith = e; });

            // 57 game minutes leave the one-hour timer running. Five more, 62 in all, pass the
            // hour, stop the timer and pass null to the callback as the event.
            RunGameSeconds(HOUR - 3 * 60);
            Assert.False(expired);
            Assert.True(hourTimer.IsRunning);
            RunGameSeconds(5 * 60);
            Assert.True(expired);
            Assert.Null(expiredWith);
            Assert.False(hourTimer.IsRunning);
            Assert.True((_world.Timestamp - start).TotalHours >= 1);
        }

        [Fact]
        public void ARunningTimerReloadedFromItsSaveKeepsItsHoursAndStartTime()
        {
            // The timer is serialized before it is started; its start time is handed to Load
            // separately.
            string saved = Newtonsoft.Json.JsonConvert.SerializeObject(new Timer(false, null, 2f, false, false, string.Empty));
            _world.SetTimestamp(new GameTimestamp { Day = 1, Seconds = 8 * HOUR });
            var timer = Newtonsoft.Json.JsonConvert.DeserializeObject<Timer>(saved);
            bool expired = false;

            // Its owner saved the start (07:00); reloaded at 08:00, one of its two hours is left.
            timer.Load(e => expired = true, new GameTimestamp { Day = 1, Seconds = 7 * HOUR });
            // The expiry falls at 07:00 + 2 hours = 09:00. From 08:00, 57 minutes leave it pending
            // and 62 pass it.
            RunGameSeconds(HOUR - 3 * 60);
            Assert.False(expired);
            RunGameSeconds(5 * 60);
            Assert.True(expired);
        }

        [Fact]
        public void SimulatingARealTimeGapCatchesTheClockUpAndFiresTheEventsOnTheWay()
        {
            var noon = Addressables.LoadAssetAsync<TimedEvent>("Moonfrost/World/TimedEvents/Noon").WaitForCompletion();
            int noons = 0;
            _world.SubscribeToEvent(noon, e => noons++);
            GameTimestamp start = _world.Timestamp;

            // Starting from 08:00, six game hours run to about 14:00 and so pass noon once.
            // Afterwards the time scale must be back at 1, with no simulation underway.
            EngineLoop.Run(_world.SimulateRealtime(TimeSpan.FromMinutes(6), null), 600);

            Assert.InRange((_world.Timestamp - start).TotalHours, 6, 6.01); // 6 real minutes are 6 game hours
            Assert.Equal(1, noons);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(_world.IsSimulationUnderway);
        }

        [Fact]
        public void TimeOfDayConditionComparesTheClockWithItsHour()
        {
            // Built from JSON with 1830 as the hour and minute. The results below show that
            // comparison 0 is true once the clock is past that time, and comparison 1 is true
            // before it.
            var after1830 = JsonUtility.FromJson<Moonfrost.Behaviour.TimeOfDayCondition>("{\"m_value\":1830,\"m_comparison\":0}");
            var before1830 = JsonUtility.FromJson<Moonfrost.Behaviour.TimeOfDayCondition>("{\"m_value\":1830,\"m_comparison\":1}");

            _world.SetTimestamp(new GameTimestamp { Day = 0, Seconds = 18 * HOUR + 29 * 60 });
            Assert.False(after1830.Evaluate(null));
            Assert.True(before1830.Evaluate(null));

            RunGameSeconds(2 * 60);
            Assert.True(after1830.Evaluate(null));
            Assert.False(before1830.Evaluate(null));
        }

        [Theory]
        [InlineData(true, "Noon")]     // 4h at noon is nearer 6h than the 10h of the evening event
        [InlineData(false, "Evening")]
        public void EventTimerExpiresOnTheTimedEventNearestItsHours(bool allowRoundingDown, string expectedEvent)
        {
            var events = new List<TimedEvent>();
            foreach (string name in new[] { "Morning", "Noon", "Evening" })
            {
                events.Add(Addressables.LoadAssetAsync<TimedEvent>("Moonfrost/World/TimedEvents/" + name).WaitForCompletion());
            }
            // A six-hour timer over three timed events. The clock started at 08:00, so noon comes
            // after 4 hours and the evening event after 10.
            var timer = new Timer(true, events, 6f, allowRoundingDown, false, string.Empty);
            var expired = new List<string>();
            timer.Start(e => expired.Add(e.Name));

            // Each jump lands 30 seconds before an event, and 60 seconds cross it. With rounding
            // down allowed, noon (2 hours short) is nearer than the evening (4 hours over);
            // without it, only the evening qualifies. Exactly one event fires in either case.
            _world.SetTimestamp(new GameTimestamp { Day = 0, Seconds = 12 * HOUR - 30 });
            RunGameSeconds(60);
            _world.SetTimestamp(new GameTimestamp { Day = 0, Seconds = 18 * HOUR - 30 });
            RunGameSeconds(60);

            Assert.Equal(new[] { expectedEvent }, expired);
            Assert.False(timer.IsRunning);
        }

        [Fact]
        public void NightFallsAtTheConfiguredHourAndDayReturns()
        {
            var dayNight = Spawn<DayNightManager>("Moonfrost/Gameplay/DayNightManager");
            EngineLoop.Run(ServiceLocator.Active.Register(dayNight));
            var changes = new List<bool>();
            dayNight.OnNightTimeChange += changes.Add;
            Assert.False(dayNight.IsNightTime);

            // From 17:59:30, the first 20 seconds report no change; the next 20, past 18:00,
            // report true once.
            _world.SetTimestamp(new GameTimestamp { Day = 0, Seconds = 18 * HOUR - 30 });
            RunGameSeconds(20);
            Assert.Empty(changes);
            RunGameSeconds(20);
            Assert.Equal(new[] { true }, changes);
            Assert.True(dayNight.IsNightTime);

            // Set to 06:00:01 on the next day; a single frame is enough for the change back to
            // day.
            _world.SetTimestamp(new GameTimestamp { Day = 1, Seconds = 6 * HOUR + 1 });
            EngineLoop.Frames(1);
            Assert.Equal(new[] { true, false }, changes);
        }
    }
}
