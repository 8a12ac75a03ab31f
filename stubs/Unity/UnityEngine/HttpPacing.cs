// Stand-in for the real time a Unity frame takes: frames run faster than real time here, so a frame first lets the
// HTTP requests in flight answer and their awaiting code get posted back to the player loop.
using System;
using System.Diagnostics.Tracing;
using System.Threading;

namespace UnityEngine
{
    internal sealed class HttpPacing : EventListener
    {
        private static HttpPacing s_instance;
        private static int s_inFlight;
        private static int s_answered;
        private static int s_mainThread;

        /// <summary>Waits (up to ten real seconds) for the answers in flight, then (up to a second) for their continuations.</summary>
        public static void WaitForAnswers(Func<bool> continuationPosted)
        {
            if (s_instance == null)
            {
                s_mainThread = Environment.CurrentManagedThreadId;
                s_instance = new HttpPacing();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(
                    typeof(System.Net.Http.HttpClient).Assembly.GetType("System.Net.Http.HttpTelemetry").TypeHandle);
            }
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (Volatile.Read(ref s_inFlight) > 0 && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(1);
            }
            if (Interlocked.Exchange(ref s_answered, 0) > 0)
            {
                deadline = DateTime.UtcNow.AddSeconds(1);
                while (!continuationPosted() && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(1);
                }
            }
        }

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http")
            {
                EnableEvents(source, EventLevel.Informational);
            }
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (e.EventName == "RequestStart")
            {
                Interlocked.Increment(ref s_inFlight);
            }
            else if (e.EventName == "RequestStop")
            {
                if (Environment.CurrentManagedThreadId != s_mainThread)
                {
                    Interlocked.Increment(ref s_answered);
                }
                Interlocked.Decrement(ref s_inFlight);
            }
        }
    }
}
