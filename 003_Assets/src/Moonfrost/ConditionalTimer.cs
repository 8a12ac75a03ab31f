/*
 * A game timer whose elapsed time advances only through Tick calls, so progress pauses whenever
 * the caller stops ticking it. Elapsed time is kept as game seconds in m_timeRunningFor, and the
 * GetTimePassed override makes the base Timer's checks read this counter. When rounding to events
 * is set up, the base event subscription decides expiry. Otherwise no one-shot timer is scheduled,
 * and Tick compares the accumulated hours against _hours itself.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Moonfrost
{
    [Serializable]
    public class ConditionalTimer : Timer
    {
        /// <summary>
        /// Only allows the timer to proceed in a certain condition.
        /// </summary>

        [JsonProperty]
        private float m_timeRunningFor;
        public float timeRunningFor { get { return m_timeRunningFor; } }


        /// <summary>
        /// Json.NET binds these parameters to the saved members by name, which restores the
        /// accumulated running time along with the base settings.
        /// </summary>
        [JsonConstructor]
        public ConditionalTimer(bool m_roundToEvents, List<TimedEvent> m_events, float m_hours, bool m_allowRoundingDown, bool m_isPersistent, string _startTimestamp, float m_timeRunningFor)
            : base(m_roundToEvents, m_events, m_hours, m_allowRoundingDown, m_isPersistent, _startTimestamp)
        {
            this.m_timeRunningFor = m_timeRunningFor;
        }

        /// <summary>
        /// A plain countdown with no event rounding, no persistence and a running time starting at
        /// zero.
        /// </summary>
        public ConditionalTimer(float hours) : base(false, null, hours, false, false, string.Empty)
        {
        }

        public void Tick(float time)
        {
            if (!IsRunning)
            {
                return;
            }

            if (worldState == null)
            {
                return;
            }

            // Real frame time is scaled into game seconds; for example, with a ratio of 60, a 0.5
            // s frame adds 30 game seconds.
            m_timeRunningFor += time * WorldState.RealtimeToGametime;

            if (!IsRoundToEventsSetup())
            {
                if (GetTimePassed().TotalHours >= _hours)
                {
                    Expire(null);
                    // Expire has already restarted or stopped the timer, so a persistent timer
                    // also clears its counter to begin the next cycle from zero.
                    if (m_isPersistent)
                    {
                        m_timeRunningFor = 0f;
                    }
                }
            }
        }

        protected override TimeSpan GetTimePassed()
        {
            return LegacyTools.GameSecondsToTimeSpan(m_timeRunningFor);
        }



        /// <summary>
        /// Without event rounding the base would ask WorldState for a one-shot timer, but here Tick
        /// drives expiry instead, so only event subscriptions are forwarded.
        /// </summary>
        protected override void Subscribe()
        {
            if (IsRoundToEventsSetup())
            {
                base.Subscribe();
            }
        }

        protected override void Unsubscribe()
        {
            if (IsRoundToEventsSetup())
            {
                base.Unsubscribe();
            }
        }

        public void SetTimer(float time)
        {
            m_timeRunningFor = time;
        }

        /// <summary>
        /// Unlike Timer.GetCopy, the copy keeps the elapsed running time.
        /// </summary>
        public ConditionalTimer GetCopy()
        {
            return new ConditionalTimer(m_roundToEvents, m_events != null ? new List<TimedEvent>(m_events) : null, _hours, m_allowRoundingDown, m_isPersistent, string.Empty, m_timeRunningFor);
        }
    }
}
