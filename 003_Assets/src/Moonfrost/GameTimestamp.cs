/*
 * A point in game-world time, held as a day count plus seconds into that day, with a "day/seconds"
 * text form that Parse and ToString read and write in the invariant culture. Comparison and
 * subtraction go through total seconds as a double, so day 1 at 0 seconds minus day 0 at 43200
 * seconds gives a TimeSpan of 12 hours.
 */
using System;
using System.Globalization;

namespace Moonfrost
{
    [Serializable]
    public struct GameTimestamp
    {
        private const float SECONDS_IN_DAY = 24f * 60f * 60f;

        public ulong Day;
        public float Seconds;

        public int TotalMinutes => (int)(Seconds / 60f);
        public int Hour => TotalMinutes / 60;
        public int Minute => TotalMinutes % 60;

        private double TotalSeconds => Day * (double)SECONDS_IN_DAY + Seconds;

        /// <summary>
        /// Null or empty text gives the default: day 0 at 0 seconds.
        /// </summary>
        public static GameTimestamp Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return default;
            }

            string[] parts = value.Split('/');
            return new GameTimestamp
            {
                Day = ulong.Parse(parts[0], CultureInfo.InvariantCulture),
                Seconds = float.Parse(parts[1], CultureInfo.InvariantCulture)
            };
        }

        public override string ToString()
        {
            // The "R" format keeps the float exact, so Parse reads back the same Seconds.
            return Day.ToString(CultureInfo.InvariantCulture) + "/" + Seconds.ToString("R", CultureInfo.InvariantCulture);
        }

        public static TimeSpan operator -(GameTimestamp a, GameTimestamp b)
        {
            return TimeSpan.FromSeconds(a.TotalSeconds - b.TotalSeconds);
        }

        public static bool operator <(GameTimestamp a, GameTimestamp b) => a.TotalSeconds < b.TotalSeconds;
        public static bool operator >(GameTimestamp a, GameTimestamp b) => a.TotalSeconds > b.TotalSeconds;
    }
}
