/*
 * Loads, saves and deletes the player's character through the core API's players/character
 * endpoint, always at character index 0. Initialize fetches with a query built from the identity's
 * player uid. It parses the same body twice: with JsonUtility into CharacterResponse, and with
 * Newtonsoft's JObject to read eventId. SaveCharacterData posts the profile and map as strings
 * with the pepper from the main config. It sends either blocking or detached. DeleteCharacterSync
 * blocks on the delete and clears the cached character on success.
 */
using System;
using System.Net.Http;
using Cysharp.Threading.Tasks;
using Moonfrost.Network.DataStructures;
using Moonfrost.Network.QueryForms;
using Moonfrost.SaveSystem.SaveDataTypes;
using Moonfrost.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Moonfrost.Network.MicroServices
{
    public class NetworkCharacter
    {
        private const int CHARACTER_INDEX = 0;

        private readonly IdentityData _identityData;

        public CharacterResponse characterResponce { get; private set; }
        public string eventId { get; private set; }

        /// <summary>
        /// Built from NetworkService.CORE_API_URL on each access.
        /// </summary>
        private static string CharacterUrl => $"{NetworkService.CORE_API_URL}/players/character";

        public NetworkCharacter(IdentityData identityData)
        {
            _identityData = identityData;
        }

        public async UniTask<bool> Initialize()
        {
            var query = new LoadCharacterQueryBody(_identityData.player.uid);
            // The query body is appended to the URL as text; the request is a GET with no body.
            string response = await NetworkClient.SendRequest(HttpMethod.Get, CharacterUrl + query);
            if (string.IsNullOrEmpty(response))
            {
                // A null or empty reply fails without touching the cached character or eventId.
                return false;
            }

            try
            {
                characterResponce = JsonUtility.FromJson<CharacterResponse>(response);
                // If the first parse succeeds and this one throws, characterResponce keeps the new
                // value while the method still returns false. A reply without an eventId key gives
                // null here.
                eventId = (string)JObject.Parse(response)["eventId"];
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                return false;
            }
            return true;
        }

        public void SaveCharacterData(ProfileSaveData profile, MapSaveData map, bool force = false)
        {
            // Reading the pepper needs NetworkService registered in the active locator with its
            // MainConfigData already set.
            var form = new SetCharacterForm
            {
                characterIndex = CHARACTER_INDEX,
                mapData = map.ToString(),
                profile = profile.ToString(),
                pepper = ServiceLocator.Active.Get<NetworkService>().MainConfigMediator.MainConfigData.pepper
            };
            string body = JsonUtility.ToJson(form);

            // With force the call returns only after the request runs. Otherwise the task is
            // detached with Forget and its result is never checked here.
            if (force)
            {
                NetworkClient.SendRequestSync(HttpMethod.Post, CharacterUrl, body);
            }
            else
            {
                NetworkClient.SendRequest(HttpMethod.Post, CharacterUrl, body).Forget();
            }
        }

        public void DeleteCharacterSync(Action<bool> callback = null)
        {
            var form = new DeleteCharacterForm { characterIndex = CHARACTER_INDEX };
            HttpResponseMessage response = NetworkClient.ProcessSync(HttpMethod.Delete, CharacterUrl, JsonUtility.ToJson(form));
            // A null response or any non-success status counts as failure.
            bool success = response != null && response.IsSuccessStatusCode;
            if (success)
            {
                // Clears the cached character to null only after a confirmed delete.
                characterResponce = default;
            }
            callback?.Invoke(success);
        }
    }
}
