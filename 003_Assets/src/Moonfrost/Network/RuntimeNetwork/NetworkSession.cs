/*
 * Runs a live session over a socket connection. Initialize creates a cancellation source, marks
 * the session active and pulls NetworkService, CoroutineManager and the player identity from the
 * service locator. OnTimeLeft pushes the remaining time into the network event and ends the
 * session when it reaches zero. Terminate closes the static socket client, waits for it, clears
 * the active flag and cancels the token. PingLoop keeps emitting pings while the flag stays set.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CALVAREN;
using Moonfrost.Network.DataStructures;
using Moonfrost.Services;
using Newtonsoft.Json;
using SocketIOClient;
using UnityEngine;

namespace Moonfrost.Network.RuntimeNetwork
{
    public class NetworkSession
    {
        private bool _active;
        private NetworkService _networkService;
        private IdentityData _identityData;
        private CancellationTokenSource _cancellationTokenSource;
        private CoroutineManager _coroutineManager;

        public async UniTask<bool> Initialize()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _active = true;
            _networkService = ServiceLocator.Active.Get<NetworkService>();
            _coroutineManager = ServiceLocator.Active.Get<CoroutineManager>();
            // Needs NetworkIdentity.identityData to be populated, since its player uid is read on
            // the next step.
            _identityData = _networkService.NetworkIdentity.identityData;

            new ValidateBody(_identityData.player.uid);
            return true;
        }

        private void OnPingResponse(SocketIOResponse resp)
        {
            var s = resp.ToString();
            Debug.LogWarning("PING RESPONSE -> " + s);
        }

        private void OnTimeLeft(SocketIOResponse resp)
        {
            var s = resp.ToString();
            // Drops the first and last character of the reply text, so [{"timeleft":5000}] becomes
            // {"timeleft":5000} before parsing.
            var t = s.Substring(1, s.Length - 2);
            var packet = JsonUtility.FromJson<PingResponse>(t);
            // timeleft is divided by 1000, so 5000 becomes 5.0.
            _networkService.NetworkEvent.SetTimeLeft(packet.timeleft / 1000f);
            if (packet.timeleft <= 0)
            {
                // Marking the event ended is queued onto the main thread, while Terminate runs
                // directly in this handler.
                _coroutineManager.QueueOnMainThread(() => { NetworkClient.MarkEventEnded(); });
                Terminate();
            }
        }

        public void Terminate()
        {
            // The socket shutdown runs on the thread pool, and Wait blocks until it finishes
            // before the token is cancelled and disposed.
            var terminateTask = Task.Run(async () =>
            {
                await StaticSocketClient.Terminate();
            });
            _active = false;
            terminateTask.Wait();
            // The null-conditional calls let Terminate run even before Initialize has created the
            // source.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
        }

        private async UniTask PingLoop()
        {
            // Waits pingseconds times 400 ms, so 5 gives 2000 ms; the true argument makes the
            // delay ignore time scale.
            await UniTask.Delay(_networkService.MainConfigMediator.MainConfigData.pingseconds * 400, true);
            StaticSocketClient.Emit("ping", CoreLogicDummy.GetPingPackage());
            // The next ping is scheduled only while active, so after Terminate at most one more
            // ping is emitted.
            if (_active)
            {
                PingLoop();
            }
        }
    }

    /// <summary>
    /// Serializable holder of a single uuid string.
    /// </summary>
    [Serializable]
    class ValidateBody
    {
        public string uuid;

        public ValidateBody(string uuid)
        {
            this.uuid = uuid;
        }
    }
}
