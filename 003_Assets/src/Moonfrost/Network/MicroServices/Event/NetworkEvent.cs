/*
 * Tracks a timed network event. Initialize first fetches ping values from the core API: a ping
 * interval and an end time in Unix milliseconds. It turns the end time into seconds left and then
 * creates a cancellation source. It also hooks the application quit request and NetworkClient's
 * event-ended notice, and both of these lead to DisablePingProcess. SessionTimeLeft counts down
 * from the last SetTimeLeft using wall-clock seconds.
 */
using System.Threading;
using UnityEngine;
using System.Net.Http;
using Cysharp.Threading.Tasks;

namespace Moonfrost.Network.MicroServices.Event
{
    public class NetworkEvent
    {

        public long EndTime => _endTime;

        /// <summary>
        /// The seconds elapsed since the last SetTimeLeft are subtracted. After SetTimeLeft(300),
        /// twenty seconds later this gives 280, and the value keeps falling below zero.
        /// </summary>
        public float SessionTimeLeft => _sessionTimeLeft - (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - _lastPingTime);

        private string _uuid;
        private string _eventId;

        private int _pingTime;
        private long _endTime;
        private float _sessionTimeLeft;


        private bool _enabled;
        private CancellationTokenSource _cancellationTokenSource;

        private long _lastPingTime;

        private NetworkWorld _networkWorld;

        public NetworkEvent(string uuid, string eventId, NetworkWorld networkWorld)
        {
            this._uuid = uuid;
            this._eventId = eventId;
            this._networkWorld = networkWorld;
        }

        public async UniTask Initialize(System.Action<NetworkEvent> initializeCallback = null)
        {
            await LoadPingValues();

            // This runs even when ping data was unavailable. In that case _lastPingTime stays 0,
            // so SessionTimeLeft comes out as minus the current Unix seconds.
            _enabled = true;
            _cancellationTokenSource = new CancellationTokenSource();

            Application.wantsToQuit += Application_wantsToQuit;
            NetworkClient.OnEventEnded += NetworkRequest_OnEventEnded;

            initializeCallback?.Invoke(this);
        }

        public void SetTimeLeft(float timeleft)
        {
            _sessionTimeLeft = timeleft;
            _lastPingTime = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private bool Application_wantsToQuit()
        {
            DisablePingProcess();
            // Returning true lets the quit go ahead after the pings are stopped.
            return true;
        }

        private void NetworkRequest_OnEventEnded()
        {
            DisablePingProcess();
        }

        private void DisablePingProcess()
        {
            // The guard makes only the first stop request cancel and dispose the source, so a quit
            // after the event has ended does not touch a disposed source. Before Initialize
            // finishes it is a no-op.
            if (!_enabled)
            {
                return;
            }
            _enabled = false;
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
        }

        private async UniTask LoadPingValues()
        {
            string response = await NetworkClient.SendRequest(HttpMethod.Get, NetworkService.CORE_API_URL + "/event/ping");
            if (string.IsNullOrEmpty(response))
            {
                Debug.Log("PING DATA UNAVAILABLE");
                return;
            }

            PingValueResponse pingResponse = JsonUtility.FromJson<PingValueResponse>(response);

            _pingTime = pingResponse.pingTime;
            _endTime = pingResponse.endTime;
            // The end time and the current time are both in milliseconds, and dividing by 1000f
            // gives seconds. An end time 90,000 ms ahead gives 90.
            SetTimeLeft((_endTime - System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) / 1000f);
        }

        private struct PingValueResponse
        {
            public long endTime;
            public int pingTime;
        }

    }

    [System.Serializable]
    public class PingData
    {
        public string uuid;
    }
}
