/*
 * Estimates the current server time from the last fetched server timestamp plus the real time
 * elapsed since that fetch. FetchServerTimestamp asks the core API, parses the millisecond Unix
 * timestamp and records it together with the local realtime clock.
 */
using System;
using System.Net.Http;
using Cysharp.Threading.Tasks;
using Moonfrost.Network.DataStructures;
using UnityEngine;

namespace Moonfrost.Network.MicroServices
{
    public class NetworkWorld
    {
        private DateTime _lastServerTimestamp;
        private float _lastFetchTimestamp;
        
        public DateTime ServerTimestamp
        {
            get
            {
                // Fetched at realtime 100 s and read at 130 s adds 30 seconds. Before any fetch
                // the mark is 0, so the local start time plus seconds since startup is returned.
                var dif = Time.realtimeSinceStartup - _lastFetchTimestamp;
                return _lastServerTimestamp.AddSeconds(dif);
            }
        }

        public NetworkWorld()
        {
            _lastServerTimestamp = DateTime.Now;
        }

        public async UniTask<ServerTimeData> FetchServerTimestamp()
        {
            var result = JsonUtility.FromJson<ServerTimeData>(await NetworkClient.SendRequest(HttpMethod.Get, $"{NetworkService.CORE_API_URL}/general/timestamp", ""));
            SetLastServerTimestamp(result.timestamp);
            return result;
        }

        private void SetLastServerTimestamp(string timestamp)
        {
            // long.Parse throws on a null or non-numeric string, and both stored values then stay
            // unchanged.
            long s = long.Parse(timestamp);
            _lastServerTimestamp = DateTime.UnixEpoch.AddMilliseconds(s);
            _lastFetchTimestamp = Time.realtimeSinceStartup;
            
        }
    }
}
