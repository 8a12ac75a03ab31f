/*
 * Serializable data holder with one long field, timeleft.
 */
using System;

namespace Moonfrost.Network.DataStructures
{
    [Serializable]
    public class PingResponse
    {
        public long timeleft;
    }
}
