using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Cysharp.Threading.Tasks;
using Moonfrost.Network;
using Moonfrost.Services;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Progress = Cysharp.Threading.Tasks.Progress;


namespace Moonfrost
{
    public class WorldState : MonoBehaviour, IGameService, IGameTime
    {
        private HashSet<Timer> _activeTimers = new HashSet<Timer>();

        public delegate void OneShotEventHandler();

        public delegate void CancelOneShotEvent();

        public delegate void TimedEventHandler(TimedEvent timedEvent);


        [SerializeField]
        public WorldConfig Config;

        [SerializeField]
        private int m_startTime;

        private const float SECONDS_IN_DAY = 24f * 60f * 60f;

        // time between checking the one-off event timer
        private const float ONE_OFF_CHECK_FREQUENCY = 1;
        private float _oneOffTimerCheckDelay = ONE_OFF_CHECK_FREQUENCY;

        /// <summary>
        /// <para>
        /// List of events that are scheduled to happen NOW. Should normally be very few entries by its nature. Any
        /// more than 2 or 3 here and there is likely a bug with requesting multiple duplicate events.
        /// </para>
        ///
        /// <para>
        /// Note that like the one off timer system, this one isn't re-entrant!
        /// </para>
        /// </summary>
        private List<OneShotEventRecord> m_oneShotEvents;

        public class OneShotEventRecord
        {
            public readonly GameTimestamp TimestampStart;
            public readonly float TimerDuration;
            public readonly OneShotEventHandler OnTimerEnd;

            public OneShotEventRecord(GameTimestamp timestampStart, float timerDuration, OneShotEventHandler onTimerEnd)
            {
                TimestampStart = timestampStart;
                TimerDuration = timerDuration;
                OnTimerEnd = onTimerEnd;
            }
        }

        private List<TimedEventRecord> m_events;

        private class TimedEventRecord
        {
            public readonly TimedEvent Event;
            public readonly int GameTimeMinutes;
            public bool HasTriggeredToday { get; private set; }
            public HashSet<TimedEventHandler> OnInvoked = new HashSet<TimedEventHandler>();

            // queued on invoke
            private TimedEventHandler[] _handlerQueue;

            public TimedEventRecord(TimedEvent timedEvent, bool passed)
            {
                this.Event = timedEvent;
                this.GameTimeMinutes = timedEvent.Time.TimePointerToMinutes();
                this.HasTriggeredToday = passed;
            }

            /// <summary>
            /// Mark this timed event as invoked and push an invocation to the queue (batched) to all scripts
            /// subscribed to this record.
            /// </summary>
            public void Invoke()
            {
                HasTriggeredToday = true;
                // The handlers are snapshotted because they run over several frames. Subscribing
                // or unsubscribing during that time cannot disturb the batch.
                _handlerQueue = OnInvoked.ToArray();
                ServiceLocator.Active.Get<CoroutineManager>().StartCoroutine(CoInvokeQueued());
            }

            public void Reset()
            {
                HasTriggeredToday = false;
            }

            private const int QUEUE_BATCH_SIZE = 50;

            private IEnumerator CoInvokeQueued()
            {
                var counter = QUEUE_BATCH_SIZE;
                for (var i = 0; i < _handlerQueue.Length; i++)
                {
                    var handler = _handlerQueue[i];

                    // The counter is decremented before the first handler runs. So 49 handlers run
                    // per frame, and the 50th waits for the next frame.
                    if (--counter <= 0)
                    {
                        counter = QUEUE_BATCH_SIZE;
                        yield return null; // resume next frame
                    }

                    handler(Event);
                }
            }
        }

        #region Unity overrides

        public string Name => "World State";
        public ulong DayNumber { get; private set; }

        public GameTimestamp Timestamp
        {
            get { return new GameTimestamp { Day = DayNumber, Seconds = DayTime }; }
        }

        /// <summary>
        /// The number of gametime seconds that correspond to one realtime second at current speed reduction.
        /// </summary>
        public static float RealtimeToGametime => RealtimeToGametimeUnscaled * s_timeScale;

        /// <summary>
        /// The number of gametime seconds that correspond to one realtime second at normal speed (1:1).
        /// </summary>
        public static float RealtimeToGametimeUnscaled { get; private set; }

        public float RTToGT => RealtimeToGametime;

        public float DayTime { get; private set; }

        // time of day in the 0.0 - 1.0 range, for later use in rendering things like directional light angles
        public float TimeNormalised
        {
            get { return DayTime / SECONDS_IN_DAY; }
        }

        private void Update()
        {
            // Nothing advances until Initialize has run, because the event lists are created
            // there.
            if (!_isInitialized)
                return;

            if (_isTimeSimulationPaused)
                return;

            ProcessTime();
            ProcessEvents();

            // This counts scaled deltaTime, so one-shot checks happen once per second of scaled
            // time. While a simulation raises Time.timeScale, that means many checks per real
            // second.
            if ((_oneOffTimerCheckDelay -= Time.deltaTime) <= 0)
            {
                ProcessOneShotEvents();
                _oneOffTimerCheckDelay = ONE_OFF_CHECK_FREQUENCY;
            }
        }

        #endregion

        #region Public API

        public void Initialize(Action<bool> callback)
        {
            m_oneShotEvents = new List<OneShotEventRecord>();
            m_events = new List<TimedEventRecord>();

            int minutesAppNetwork = Config.Time.RealTimeMinutesInGameDay;

            // Try overriding it with data from the network...
            NetworkService netService = ServiceLocator.Active.Get<NetworkService>();
            if (netService.Enabled && netService.MainConfigMediator.IsLoaded && !netService.IsPlayingOffline)
            {
                minutesAppNetwork = netService.MainConfigMediator.MainConfigData.minutesInDay;
            }

            // This is game seconds per real second. For example, a 24-minute day gives 1440 / 24 =
            // 60.
            RealtimeToGametimeUnscaled = 24f * 60f / minutesAppNetwork;

            // TimePointerToMinutes yields minutes, and DayTime is kept in seconds.
            DayTime = m_startTime.TimePointerToMinutes() * 60;

            // This runs before _isInitialized is set, so Update never sees an out-of-range
            // DayTime.
            AdvanceDay(); // resolve DayNumber from DayTime. Also will guarantee DayTime in correct range.

            callback?.Invoke(true);

            _isInitialized = true;
        }

        public void Destroy()
        {
            StopAllTimers();
        }

        public async UniTask SimulateRealtime(TimeSpan timeSpan, IProgress<float> progress)
        {
            // RTToGT includes s_timeScale. For example, 10 real minutes at a ratio of 60 give 600
            // game minutes.
            var timeSpanMinutes = timeSpan.TotalMinutes * RTToGT;
            // Fractional minutes are split into seconds, and anything below a second is dropped.
            // For example, 90.5 minutes gives 90 minutes and 30 seconds.
            var gtTimeSpan = new TimeSpan(0, (int)Math.Floor(timeSpanMinutes), (int)(60d * (timeSpanMinutes - Math.Floor(timeSpanMinutes))));
            if (gtTimeSpan.TotalDays > Config.Time.MaxSimulationDays)
            {
                gtTimeSpan = new TimeSpan(Config.Time.MaxSimulationDays, 0, 0, 0);
            }

            var stopWatch = new Stopwatch();
            stopWatch.Start();
            // The first pass reports progress 0.2–0.8.
            await CoSimulate(gtTimeSpan, Progress.Create<float>(x => progress?.Report(x * 0.6f + 0.2f)));
            // The second pass adds the wall-clock time the first pass took, passed as a span
            // as-is, and reports progress 0.8–0.9.
            await CoSimulate(stopWatch.Elapsed, Progress.Create<float>(x => progress?.Report(x * 0.1f + 0.8f)));
        }

        
        /// <summary>
        /// Register a timer (cached interval) to be paused on level unload.
        /// </summary>
        public void RegisterTimer(Timer timer)
        {
            if (!_activeTimers.Contains(timer))
                _activeTimers.Add(timer);
        }

        public void UnregisterTimer(Timer timer)
        {
            _activeTimers.Remove(timer);
        }

        /// <summary>
        /// Creates a one shot event that fire when the specified amount of in-world time has passed.
        /// </summary>
        /// <param name="timerDuration">Timer duration.</param>
        /// <param name="onTimerEnd">Action to run when time has passed.</param>
        public OneShotEventRecord SetOneShotTimer(float timerDuration, OneShotEventHandler onTimerEnd)
        {
            // The start is stamped with the current game time. The duration is measured in game
            // seconds.
            var newEvent = new OneShotEventRecord(Timestamp, timerDuration, onTimerEnd);
            m_oneShotEvents.Add(newEvent);
            return newEvent;
        }

        /// <summary>
        /// Cancel a one shot timer registered with SetOneShotTimer.
        /// </summary>
        public void CancelOneShotTimer(OneShotEventRecord oneShotEventRecord)
        {
            if (oneShotEventRecord == null)
                return;

            m_oneShotEvents.Remove(oneShotEventRecord);
        }

        public void SubscribeToEvent(TimedEvent timedEvent, TimedEventHandler eventHandler)
        {
            int index = RegisterEvent(timedEvent);
            m_events[index].OnInvoked.Add(eventHandler);
        }

        public void UnsubscribeFromEvent(TimedEvent timedEvent, TimedEventHandler eventHandler)
        {
            var index = m_events.FindIndex(x => x.Event == timedEvent);
            if (index >= 0)
            {
                m_events[index].OnInvoked.Remove(eventHandler);
            }
        }

        public TimeSpan GetTimeToNextTriggerOf(IEnumerable<TimedEvent> timedEvents)
        {
            var formatedEvents = new List<(TimedEvent timedEvent, TimeSpan timespan)>();

            foreach (TimedEvent timedEvent in timedEvents)
            {
                // Every event passed in must already be registered, because Find returns null for
                // an unknown one.
                var record = m_events.Find(x => x.Event == timedEvent);

                // An event that hasn't fired yet is still due today. Otherwise it is due at the
                // same time tomorrow. For example, an event at 06:00 (360) seen at 20:00 (1200)
                // gives 1440 - 1200 + 360 = 600 minutes.
                if (!record.HasTriggeredToday)
                {
                    formatedEvents.Add((timedEvent,
                        new TimeSpan(0, record.GameTimeMinutes - Timestamp.TotalMinutes, 0)));
                }
                else
                {
                    formatedEvents.Add((timedEvent,
                        new TimeSpan(0, 1440 - Timestamp.TotalMinutes + timedEvent.Time.TimePointerToMinutes(), 0)));
                }
            }

            // This sorts ascending by whole seconds, so the first entry is the soonest trigger. An
            // empty input leaves nothing at index 0.
            formatedEvents.Sort((e1, e2) => (int)(e1.timespan - e2.timespan).TotalSeconds);

            return formatedEvents[0].Item2;
        }

        public void SetTimestamp(GameTimestamp timestamp)
        {
            DayNumber = timestamp.Day;
            DayTime = timestamp.Seconds;
            // Normalises overflowing seconds into whole days. Events are only reset if a day is
            // actually crossed.
            AdvanceDay();
        }

        /// <summary>
        /// Pause this world simulation until <see cref="ResumeTimeSimulation"/> is called. Note that it DOESN'T
        /// affect in game animations or realtime coroutines, etc.
        /// <para>This is useful for cutscenes, which want to implement their own time flow.</para>
        /// </summary>
        public void PauseTimeSimulation()
        {
            _isTimeSimulationPaused = true;
        }

        public void ResumeTimeSimulation()
        {
            _isTimeSimulationPaused = false;
        }

        private bool _isTimeSimulationPaused;

        #endregion // public API

        #region Local impl

        private void StopAllTimers()
        {
            // The loop iterates a copy so the set can change while timers stop.
            foreach (var timer in _activeTimers.ToArray())
            {
                timer.Stop();
            }

            _activeTimers.Clear();
        }

        private int RegisterEvent(TimedEvent timedEvent)
        {
            int index = m_events.FindIndex(x => x.Event == timedEvent);

            if (index >= 0)
                return index;

            //                                   have we already passed this time today
            m_events.Add(new TimedEventRecord(timedEvent, timedEvent.Time.TimePointerToMinutes() < DayTime / 60f));

            return m_events.Count - 1;
        }

        private void ProcessTime()
        {
            DayTime += Time.deltaTime * RTToGT;

            AdvanceDay();
        }

        private void ProcessEvents()
        {
            for (int index = 0; index < m_events.Count; index++)
            {
                var record = m_events[index];

                if (record.HasTriggeredToday)
                    continue;

                // Events fire once the clock reaches or passes their minute. A large frame step
                // still fires every event it skipped over.
                if (record.GameTimeMinutes > DayTime / 60f)
                    continue;

                record.Invoke();
            }
        }

        /*
         *  Process one-shot events.
         *
         *  Since these are used to schedule critical tasks such as off-screen
         *  updates, we do not worry here about yielding.
         */
        private void ProcessOneShotEvents()
        {
            var now = Timestamp;
            for (int index = 0; index < m_oneShotEvents.Count; index++)
            {
                var entry = m_oneShotEvents[index];
                var time = entry.TimestampStart;

                // Elapsed time is measured in game seconds from the stamped start, so a paused
                // clock holds the timer too.
                if ((float)(now - time).TotalSeconds < entry.TimerDuration)
                    continue;

                entry.OnTimerEnd?.Invoke();

                // The handler may have shrunk the list below this index. In that case there is
                // nothing left here to remove.
                if (index >= m_oneShotEvents.Count)
                    continue;

                // A handler may cancel or add one-shot timers, so the entry is removed only if it
                // still sits at this index. The decrement keeps the loop from skipping the entry
                // that shifts down.
                if (ReferenceEquals(m_oneShotEvents[index], entry))
                    m_oneShotEvents.RemoveAt(index--);
            }
        }

        private void AdvanceDay()
        {
            var advanced = false;
            // One step at a high time scale can cover more than a day, so this loops. The Max
            // keeps float rounding from going below zero.
            while (DayTime >= SECONDS_IN_DAY)
            {
                DayTime = Mathf.Max(0, DayTime - SECONDS_IN_DAY);
                DayNumber++;

                advanced = true;
            }

            if (advanced)
            {
                // Events are reset only when a day rolls over. After that, ProcessEvents fires
                // every event already behind the new DayTime.
                m_events.ForEach(x => x.Reset());
            }
        }
        #endregion // Local impl

        #region Time Simulation

        public bool IsSimulationUnderway => _simulation != null;

        private static float s_timeScale = 1f;

        private Coroutine _simulation;
        private bool _isInitialized;

        public void SimulateTo(ulong day, int hour)
        {
            // Only one SimulateTo runs at a time, and later calls are ignored until it finishes.
            if (_simulation != null)
                return;

            _simulation = StartCoroutine(CoSimulateTo(day, hour));
        }

        private IEnumerator CoSimulate(TimeSpan timeSpan, IProgress<float> progress)
        {
            var day = DayNumber + (ulong)timeSpan.Days;
            // This keeps only the part of the span below whole days, which are added to the day
            // number above. The loop that follows carries any overflow past midnight into the day.
            var time = DayTime + (float)(timeSpan.TotalSeconds - (Math.Floor(timeSpan.TotalDays) * SECONDS_IN_DAY));
            
            while (time >= SECONDS_IN_DAY)
            {
                time = Mathf.Max(0, time - SECONDS_IN_DAY);
                day++;
            }

            var target = new GameTimestamp
            {
                Day = day,
                Seconds = (float)time
            };

            timeSpan = (target - Timestamp);

            // This multiplies RealtimeToGametime. Together with Time.timeScale, game time runs
            // RealtimeToGametimeUnscaled × 10 × (4 to 100) per real second.
            s_timeScale = 10;

            var timeSpanDuration = timeSpan.TotalSeconds;
            while (timeSpan.TotalSeconds > 0)
            {
                // The Unity time scale is 4 within 600 game seconds of the target and 100 at a day
                // or more away. This slows the clock so it approaches the target gently.
                var interp = Mathf.InverseLerp(600f, SECONDS_IN_DAY, (float)timeSpan.TotalSeconds);
                Time.timeScale = Mathf.Lerp(4f, 100f, interp);

                yield return null;

                timeSpan = (target - Timestamp);
                
                // This reports the fraction of the original span already covered.
                progress?.Report((float)(timeSpanDuration - timeSpan.TotalSeconds) / (float)timeSpanDuration);
            }

            // Both scales are restored, otherwise the game keeps running fast after the
            // simulation.
            Time.timeScale = s_timeScale = 1;

            // The last frame usually overshoots, so the clock snaps exactly to the target.
            DayNumber = day;
            DayTime = (float)time;

            _simulation = null;
        }

        /*
         *	Simulate a period of time.
         *
         *	Because the time scale is variable, we cannot guarantee a
         *	specific performance or whether some number of event will
         *	fire or not.
         */
        private IEnumerator CoSimulateTo(ulong day, int hour)
        {
            float time = (hour.TimePointerToMinutes()) * 60;

            var target = new GameTimestamp
            {
                Day = day,
                Seconds = time
            };

            TimeSpan delta = target - Timestamp;

            s_timeScale = 10;

            while (delta.TotalSeconds > 0)
            {
                var interp = Mathf.InverseLerp(600f, SECONDS_IN_DAY, (float)delta.TotalSeconds);
                Time.timeScale = Mathf.Lerp(4f, 100f, interp);
   
                yield return null;
                
                delta = target - Timestamp;
            }

            Time.timeScale = s_timeScale = 1;

            _simulation = null;
        }
        #endregion
    }
}
