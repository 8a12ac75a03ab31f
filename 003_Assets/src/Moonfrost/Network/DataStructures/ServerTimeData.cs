/*
 * Serializable data holder with one string field, timestamp.
 */
using System;

namespace Moonfrost.Network.DataStructures
{
    [Serializable]
    public class ServerTimeData
    {
        public string timestamp;
    }
}
