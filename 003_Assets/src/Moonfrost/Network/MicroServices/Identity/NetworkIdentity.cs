/*
 * Manages the player session against the core API. Join posts to /players/join, parses the reply
 * into IdentityData, and marks the identity initialized only when parsing succeeds. Logout sends a
 * DELETE for the game login and always reports true.
 */
using System;
using UnityEngine;
using Moonfrost.Network.DataStructures;
using Cysharp.Threading.Tasks;
using System.Net.Http;

namespace Moonfrost.Network.MicroServices.Identity
{
    public class NetworkIdentity
    {
        private IdentityData _profileIdentity;

        private bool _isInitialized = false;

        private string _email;

        public bool isInitialized => _isInitialized;

        public IdentityData identityData => _profileIdentity;

        public bool Logout()
        {
            DeleteSession();
            // The result does not depend on the request, and isInitialized and identityData keep
            // their values after logout.
            return true;
        }

        public async UniTask<bool> Join()
        {
            Debug.LogWarning("ON JOIN " + NetworkService.CORE_API_URL);
            string response = await NetworkClient.SendRequest(HttpMethod.Post, NetworkService.CORE_API_URL + "/players/join");

            bool success = true;
            try
            {
                // A parse exception from JsonUtility is caught and turned into false, which leaves
                // _isInitialized unchanged.
                _profileIdentity = JsonUtility.FromJson<IdentityData>(response);
            }catch
            {
                success = false;
            }

            if (success)
            {
                _isInitialized = true;
            }

            return success;
        }

        private void DeleteSession()
        {
            NetworkClient.SendRequestSync(HttpMethod.Delete, NetworkService.CORE_API_URL + "/players/loginGame");
        }

    }
}
