/*
 * Forwards log and error messages to delegates the host sets. While a delegate is unset, its
 * messages are simply dropped.
 */
using System;

namespace CALVAREN
{
    public static class Logger
    {
        public static Action<object> LogMethod;
        public static Action<object> LogErrorMethod;

        public static void Log(object message)
        {
            LogMethod?.Invoke(message);
        }

        public static void LogError(object message)
        {
            LogErrorMethod?.Invoke(message);
        }
    }
}
