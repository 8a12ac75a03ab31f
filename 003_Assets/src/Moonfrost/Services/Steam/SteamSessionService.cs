/*
 * Starts Steamworks only when Steam is running and initializes, then records the Steam ID as text.
 * Otherwise it logs and continues without Steam. Initialize always reports success. Destroy shuts
 * down only after a successful start and clears the flag, so repeating it does nothing.
 */
using System;
using Steamworks;
using UnityEngine;

namespace Moonfrost.Services.Steam
{
    public class SteamSessionService : IGameService
    {
        public bool IsInitialized { get; private set; }
        public string Id { get; private set; }

        public void Initialize(Action<bool> callback)
        {
            if (SteamAPI.IsSteamRunning() && SteamAPI.Init())
            {
                IsInitialized = true;
                Id = SteamUser.GetSteamID().ToString();
            }
            else
            {
                Debug.Log("[SteamSessionService] Steam is not running; continuing without Steam.");
            }

            callback?.Invoke(true);
        }

        public void Destroy()
        {
            if (IsInitialized)
            {
                SteamAPI.Shutdown();
                IsInitialized = false;
            }
        }
    }
}
