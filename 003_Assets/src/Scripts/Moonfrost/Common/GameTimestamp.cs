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

        public int Hour => (int)(Seconds / 3600f);
        public int Minute => (int)(Seconds / 60f) % 60;
        public int TotalMinutes => (int)(Seconds / 60f);

        public static TimeSpan operator -(GameTimestamp a, GameTimestamp b)
        {
            double days = a.Day >= b.Day ? a.Day - b.Day : -(double)(b.Day - a.Day);
            return TimeSpan.FromSeconds(days * SECONDS_IN_DAY + a.Seconds - b.Seconds);
        }

        public static bool operator <(GameTimestamp a, GameTimestamp b)
        {
            return a.Day < b.Day || (a.Day == b.Day && a.Seconds < b.Seconds);
        }

        public static bool operator >(GameTimestamp a, GameTimestamp b)
        {
            return b < a;
        }

        // "day:seconds"; free of the map save separators (| & ~ -).
        public override string ToString()
        {
            return Day.ToString(CultureInfo.InvariantCulture) + ":" + Seconds.ToString("R", CultureInfo.InvariantCulture);
        }

        public static GameTimestamp Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return default;
            }

            string[] parts = text.Split(':');
            return new GameTimestamp
            {
                Day = ulong.Parse(parts[0], CultureInfo.InvariantCulture),
                Seconds = parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 0f
            };
        }
    }
}
