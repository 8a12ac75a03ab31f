/*
 * Counts game hours from a start timestamp read from the WorldState service, and calls OnExpired
 * once the duration is reached. With rounding to events it subscribes to a list of TimedEvents and
 * expires only when one fires close enough to the target. Otherwise it asks WorldState for a
 * one-shot timer covering the remaining seconds. Start or Load must run first to set the callback,
 * subscribe and register with WorldState, and Stop undoes both. Expire restarts a persistent timer
 * or stops any other, then invokes the callback.
 */
using Moonfrost.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost
{
    [Serializable]
    public class Timer
    {
        public WorldState.TimedEventHandler OnExpired;
        [SerializeField]
        [Tooltip("For how long must this timer run before expiring?")]
        [JsonProperty]
        protected float _hours;
        [SerializeField]
        [Tooltip("Is this timer permitted to expire after less than [Hours], if the next timed event is too far away?")]
        [JsonProperty]
        protected bool m_allowRoundingDown;
        [SerializeField]
        [Tooltip("Is this timer supposed to restart after expiring?")]
        [JsonProperty]
        protected bool m_isPersistent;



        [SerializeField]
        [Tooltip("Should timer round to events?")]
        [JsonProperty]
        protected bool m_roundToEvents = true;
        [SerializeField]
        [Tooltip("What timed events must this timer subscribe to?")]
        [JsonProperty]
        protected List<TimedEvent> m_events = new List<TimedEvent>();
        [JsonIgnore]
        protected GameTimestamp _startTimestamp;
        /// <summary>
        /// Filled lazily by the worldState property and stays null outside play mode.
        /// </summary>
        private WorldState _worldState;
        private WorldState.OneShotEventRecord _oneShotEventRecord;

        public bool IsRunning { get; protected set; }

        /// <summary>
        /// Looked up from the active ServiceLocator on first use while playing; a failed lookup is
        /// tried again on the next access.
        /// </summary>
        protected WorldState worldState
        {
            get
            {
                if (_worldState == null && Application.isPlaying)
                {
                    _worldState = ServiceLocator.Active?.Get<WorldState>();
                }

                return _worldState;
            }
        }

        /// <summary>
        /// Tolerance in hours: an event that fires within 0.05 h, which is 3 minutes, of the target
        /// counts as reaching it.
        /// </summary>
        const float MAX_TIME_ROUNDING = 0.05f;



        [JsonConstructor]
        public Timer(bool m_roundToEvents, List<TimedEvent> m_events, float _hours, bool m_allowRoundingDown, bool m_isPersistent, string _startTimestamp)
        {
            this.m_roundToEvents = m_roundToEvents;
            this.m_events = m_events;
            this._hours = _hours;
            this.m_allowRoundingDown = m_allowRoundingDown;
            this.m_isPersistent = m_isPersistent;
            this._startTimestamp = GameTimestamp.Parse(_startTimestamp);
        }

        /// <summary>
        /// Returns the start stamp so a caller can save it and later resume through Load; without a
        /// WorldState the timer is stopped and a default stamp is returned.
        /// </summary>
        public GameTimestamp Start(WorldState.TimedEventHandler callback)
        {
            if (worldState == null)
            {
                Stop();
                return new GameTimestamp();
            }

            _startTimestamp = worldState.Timestamp;

            Load(callback, _startTimestamp);

            return _startTimestamp;
        }

        /// <summary>
        /// Resuming with an earlier start time counts the time already passed toward _hours, which
        /// also shortens any one-shot timer scheduled here.
        /// </summary>
        public void Load(WorldState.TimedEventHandler callback, GameTimestamp startTime)
        {
            if (worldState == null)
            {
                Stop();
                return;
            }

            OnExpired = callback;
            _startTimestamp = startTime;

            Subscribe();
            worldState.RegisterTimer(this);

            IsRunning = true;
        }

        /// <summary>
        /// Only resets the start time and leaves the subscriptions alone; unlike Start it needs a
        /// WorldState to be present.
        /// </summary>
        public void Restart()
        {
            _startTimestamp = worldState.Timestamp;
        }

        /// <summary>
        /// Re-arms the subscriptions without moving the start time or registering with WorldState
        /// again.
        /// </summary>
        public void RepeatToNext()
        {
            Subscribe();
            IsRunning = true;
        }

        public void Stop()
        {
            Unsubscribe();
            if (worldState != null)
            {
                worldState.UnregisterTimer(this);
            }
            IsRunning = false;
        }


        protected virtual void Subscribe()
        {
            // Clears earlier subscriptions first so that repeated calls do not subscribe twice.
            Unsubscribe();

            if (IsRoundToEventsSetup())
            {
                foreach (TimedEvent e in m_events)
                {
                    worldState.SubscribeToEvent(e, OnEventTriggered);
                }
            }
            else
            {
                // Schedules the remaining game seconds; for example, 2 hours with 30 minutes
                // passed gives 7200 - 1800 = 5400.
                _oneShotEventRecord = worldState.SetOneShotTimer(_hours * 60 * 60 - (float)GetTimePassed().TotalSeconds, OnOneShotEventTriggered);
            }
        }

        protected virtual void Unsubscribe()
        {
            if (worldState != null)
            {
                if (IsRoundToEventsSetup())
                {
                    foreach (TimedEvent e in m_events)
                    {
                        worldState.UnsubscribeFromEvent(e, OnEventTriggered);
                    }
                }
                else
                {
                    worldState.CancelOneShotTimer(_oneShotEventRecord);
                }
            }
        }
        protected virtual TimeSpan GetTimePassed()
        {
            return worldState.Timestamp - _startTimestamp;
        }


        protected void OnEventTriggered(TimedEvent timedEvent)
        {
            TimeSpan timePassed = GetTimePassed();
            // Expires once the target is met or lies within MAX_TIME_ROUNDING of it, for example
            // at 7.96 h passed toward 8 h.
            if (timePassed.TotalHours >= _hours || Mathf.Abs((float)timePassed.TotalHours - _hours) <= MAX_TIME_ROUNDING)
            {
                Expire(timedEvent);
            }
            else if (m_allowRoundingDown)
            {
                // Compares the whole hours passed now with those at the next trigger and expires
                // now if that is closer; for example, with _hours 8, 6.5 h passed and the next
                // trigger in 5 h, timer = |8-6| = 2 and next = |8-11| = 3, so it expires.
                float timer = Mathf.Abs(_hours - (int)(timePassed.TotalHours));
                float next = Mathf.Abs(_hours - (int)(timePassed.TotalHours + worldState.GetTimeToNextTriggerOf(m_events).TotalHours));

                if (timer < next)
                {
                    Expire(timedEvent);
                }
            }
        }

        private void OnOneShotEventTriggered()
        {
            Expire(null);
        }


        /// <summary>
        /// Copies the settings with a fresh event list, but not the callback, start time or running
        /// state.
        /// </summary>
        public Timer GetCopy()
        {
            return new Timer(m_roundToEvents, m_events != null ? new List<TimedEvent>(m_events) : null, _hours, m_allowRoundingDown, m_isPersistent, string.Empty);
        }

        /// <summary>
        /// Event mode needs the flag and at least one event; anything else falls back to one-shot
        /// mode.
        /// </summary>
        protected bool IsRoundToEventsSetup()
        {
            return m_roundToEvents && m_events != null && m_events.Count > 0;
        }
        /// <summary>
        /// A persistent timer in one-shot mode schedules a new one-shot from the reset start, while
        /// in event mode the existing subscriptions keep firing; OnExpired must already be set by
        /// Start or Load.
        /// </summary>
        protected virtual void Expire(TimedEvent timedEvent)
        {
            if (m_isPersistent)
            {
                Restart();
                if (!IsRoundToEventsSetup())
                {
                    Subscribe();
                }
            }
            else
            {
                Stop();
            }

            OnExpired(timedEvent);
        }
    }
}
