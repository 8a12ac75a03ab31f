/*
 * Account fields shaped for JSON, plus a static DUID that reads Unity's device identifier again on
 * each access.
 */
using UnityEngine;

namespace Moonfrost.Network.DataStructures
{
    public class AccountData
    {
        public static string DUID => SystemInfo.deviceUniqueIdentifier;

        public string token;
        public string username;
        public string[] roles;
        public int shards;

        public Proves proves;
    }

    [System.Serializable]
    public class Proves
    {
        public bool email;
        public bool x;
    }
}
