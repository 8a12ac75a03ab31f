// Stand-in for Unity Gaming Services (Unity.Services.Core, Unity.Services.Analytics): nothing leaves the process; recorded events are logged.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    /// <summary>
    /// InitializeAsync completes at once and ignores its options. Analytics events never leave the
    /// process: after StartDataCollection they are only written to the log.
    /// </summary>
    public class InitializationOptions
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public InitializationOptions SetOption(string key, object value)
        {
            _values[key] = value;
            return this;
        }
    }

    public static class UnityServices
    {
        public static Task InitializeAsync(InitializationOptions options = null)
        {
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Analytics
{
    public class CustomEvent
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public CustomEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Add(string key, object value)
        {
            _parameters[key] = value;
        }

        public override string ToString()
        {
            return Name + " {" + string.Join(", ", _parameters.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }

    public interface IAnalyticsService
    {
        void StartDataCollection();
        void RecordEvent(CustomEvent e);
    }

    public static class AnalyticsService
    {
        public static IAnalyticsService Instance { get; } = new LocalAnalytics();

        private class LocalAnalytics : IAnalyticsService
        {
            private bool _collecting;

            public void StartDataCollection()
            {
                _collecting = true;
            }

            public void RecordEvent(CustomEvent e)
            {
                if (_collecting)
                {
                    UnityEngine.Debug.Log("[Analytics] " + e);
                }
            }
        }
    }
}
