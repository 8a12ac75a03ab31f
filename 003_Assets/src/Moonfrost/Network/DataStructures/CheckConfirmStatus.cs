/*
 * Serializable JSON shape carrying a single boolean confirmation status.
 */
using System;

namespace Moonfrost.Network.DataStructures
{
    [Serializable]
    public class CheckConfirmStatus
    {
        public bool status;
    }
}
