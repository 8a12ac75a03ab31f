/*
 * Serializable holder for the account service base URL, with a default value.
 */
using System;

namespace Moonfrost.Network.DataStructures
{
    [Serializable]
    public class AccountServiceConfig
    {
        public string accountServiceURL = "https://account.game-studio.example";
    }

}
