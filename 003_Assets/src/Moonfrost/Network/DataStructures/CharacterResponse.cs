/*
 * A serializable character save record. It holds map data, a profile, and a savedAt text of Unix
 * milliseconds that is converted on first use into a cached DateTime.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.DataStructures
{
    [Serializable]
    public struct CharacterResponse
    {
        public string mapData;
        public string profile;

        [SerializeField]
        private string savedAt;
        private DateTime? _timestamp;

        public DateTime Timestamp
        {
            get
            {
                if (!_timestamp.HasValue)
                {
                    // savedAt holds milliseconds as text, so "1500" gives the epoch plus 1.5
                    // seconds. long.Parse throws if the text is null or not numeric.
                    long epoch = long.Parse(savedAt);
                    _timestamp = DateTime.UnixEpoch.AddMilliseconds(epoch);
                }

                return _timestamp.Value;
            }
        }

        /// <summary>
        /// The record counts as empty only when both mapData and profile are null or empty.
        /// </summary>
        public bool isEmpty => string.IsNullOrEmpty(mapData) && string.IsNullOrEmpty(profile);
    }
}
