using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Cysharp.Threading.Tasks;
using Moonfrost.Network;
using Moonfrost.Network.DataStructures;
using Moonfrost.Network.MicroServices;
using Moonfrost.SaveSystem.SaveDataTypes;
using Moonfrost.Serialization.Helpers;
using Moonfrost.Services;
using Moonfrost.StandInServer;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Moonfrost.Tests
{
    /// <summary>
    /// xUnit does not run tests in the same collection in parallel, which matters because both
    /// classes change the global ServiceLocator and the shared config asset.
    /// </summary>
    [Collection("ServiceLocator")]
    public sealed class NetworkTests : IDisposable
    {
        private readonly GameServer _server;
        private readonly NetworkService _network;
        private readonly AccountServiceConfig _accountConfig;
        private readonly string _accountUrl;

        public NetworkTests()
        {
            _server = StartServer();

            // BootSetup.SetupServices' coroutine host and network service, then PostBootProcess's Activate; the config asset points at this server.
            ServiceLocator.Create();
            // The coroutine host is installed before the network service is registered, following
            // the boot order described above.
            Await(new CoroutineManagerInitializer().InstallServices());
            Await(ServiceLocator.Active.Register(new NetworkService()));
            _accountConfig = Addressables.LoadAssetAsync<NetworkConfiguration>(NetworkService.NETWORK_CONFIG_PATH).WaitForCompletion().AccountServiceConfig;
            _accountUrl = _accountConfig.accountServiceURL;
            _accountConfig.accountServiceURL = _server.BaseUrl;
            _network = ServiceLocator.Active.Get<NetworkService>();
            // Activate is not awaited here; its effect is observed through the static
            // ACCOUNTS_API_URL instead.
            _network.Activate().Forget();
            Await(UniTask.WaitUntil(() => NetworkService.ACCOUNTS_API_URL == _server.BaseUrl));
        }

        // The server stand-in on a free port of this machine.
        internal static GameServer StartServer()
        {
            // Port 0 makes the OS pick a free port. The probe is stopped so GameServer can bind
            // that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new GameServer(port);
            server.Start();
            return server;
        }

        public void Dispose()
        {
            // NetworkContribution is null when a test never got far enough to create it.
            _network.NetworkContribution?.Disable();
            _accountConfig.accountServiceURL = _accountUrl;
            _server.Dispose();
        }

        [Fact]
        public void JoinTheListedWorldAndKeepTheCharacterInTheCloud()
        {
            JoinTheOnlyWorld();
            Assert.True(_network.CharacterData.isEmpty);
            Assert.Equal("local-event", _network.NetworkCharacter.eventId);

            var profile = new ProfileSaveData { playerProfile = "{\"Avatar\":\"fox\"}", playerPosition = new SerializableVector3(1f, 0f, 2.5f) };
            var map = new MapSaveData();
            map.mapData.Add("Farm", "tiles");
            _network.NetworkCharacter.SaveCharacterData(profile, map, true);

            // Joining again reloads the character from the server. The profile's position survives
            // the round trip, and the map dictionary comes back flattened to "Farm:tiles".
            Assert.True(Await(_network.Join()));
            var loaded = new ProfileSaveData();
            loaded.DeserializeFromString(_network.CharacterData.profile);
            Assert.Equal("{\"Avatar\":\"fox\"}", loaded.playerProfile);
            Assert.Equal(new Vector3(1f, 0f, 2.5f), (Vector3)loaded.playerPosition);
            Assert.Equal("Farm:tiles", _network.CharacterData.mapData);
            Assert.True((DateTime.UtcNow - _network.CharacterData.Timestamp).TotalMinutes < 1);

            bool deleted = false;
            // The callback has already run when the call returns, as the assert right after it
            // requires.
            _network.NetworkCharacter.DeleteCharacterSync(ok => deleted = ok);
            Assert.True(deleted);
            Assert.True(Await(_network.Join()));
            Assert.True(_network.CharacterData.isEmpty);
        }

        [Fact]
        public void AFrozenAccountIsReadyForAPasswordResetAndAnEndedEventIsReported()
        {
            // A Steam sign-up with an email attached leaves the email without a password: the account is frozen.
            var account = _network.NetworkAccount;
            account.SetKey(Keys.KeyType.steam, "7656");
            Assert.Equal(200, Await(account.SignupStrongNoPassword()).code);
            Assert.Equal(200, Await(account.AttachKey(Keys.KeyType.email, "bo@example.org")).code);
            account.SetKey(Keys.KeyType.email, "bo@example.org");
            // The email has no password, so the strict availability check answers 423 Locked.
            Assert.Equal(HttpStatusCode.Locked, Await(account.CheckAvailablityStrict()));
            Assert.True(Await(account.IsPasswordReadyToReset()));

            int ended = 0;
            Action onEnded = () => ended++;
            NetworkClient.OnEventEnded += onEnded;
            // With zero event length the event has already ended. Pinging it returns an empty body
            // and raises OnEventEnded at least once.
            _server.EventLength = TimeSpan.Zero;
            Assert.Equal("", Await(NetworkClient.SendRequest(HttpMethod.Get, _server.BaseUrl + "/event/ping")));
            NetworkClient.OnEventEnded -= onEnded;
            Assert.True(ended > 0);
            // A status the client doesn't list (400: a sign-up without a key) gives no data either.
            Assert.Equal("", Await(NetworkClient.SendRequest(HttpMethod.Post, _server.BaseUrl + "/users/signup_weak", "{}")));
        }

        // Frames run until the HTTP answer is in, up to ten real seconds.
        private static T Await<T>(UniTask<T> task)
        {
            // Installs the player-loop context and then runs one frame per turn, with a 1 ms sleep
            // between turns. Past the deadline it throws instead of hanging.
            PlayerLoopRunner.InstallContext();
            var awaiter = task.GetAwaiter();
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!awaiter.IsCompleted && DateTime.UtcNow < deadline)
            {
                PlayerLoopRunner.RunFrame();
                System.Threading.Thread.Sleep(1);
            }
            if (!awaiter.IsCompleted)
            {
                throw new TimeoutException("no answer in ten seconds");
            }
            // GetResult rethrows the task's exception if the task failed.
            return awaiter.GetResult();
        }

        /// <summary>
        /// A task with no result is wrapped in Done so that it can go through the generic Await.
        /// </summary>
        private static void Await(UniTask task) => Await(Done(task));

        private static async UniTask<bool> Done(UniTask task)
        {
            await task;
            return true;
        }

        private void JoinTheOnlyWorld()
        {
            LogInGuest();
            var worlds = JsonUtility.FromJson<MainConfigList>(Await(_network.NetworkAccount.LoadMainConfigs()));
            Assert.Single(worlds.list);
            Assert.Equal(_server.BaseUrl, worlds.list[0].mainUrl);

            // What ServerSelectionPanel.SelectConfig does with the chosen world.
            _network.MainConfigMediator.MainConfigData = worlds.list[0];
            // Activating again after choosing the world creates the world connection. The wait
            // passes once its server time is within a minute of now.
            _network.Activate().Forget();
            Await(UniTask.WaitUntil(() => _network.NetworkWorld != null && Math.Abs((_network.NetworkWorld.ServerTimestamp - DateTime.UtcNow).TotalMinutes) < 1));
            Assert.True(Await(_network.Join()));
        }

        private void LogInGuest()
        {
            var account = _network.NetworkAccount;
            account.SetKey(Keys.KeyType.duid, "device-1");
            // A fresh device id is checked, signed up (200) and logged in; Login returns non-null
            // on success.
            Assert.False(Await(account.CheckAvailablityWeak()));
            Assert.Equal(200, Await(account.SignupWeak()).code);
            Assert.NotNull(Await(account.Login()));
        }
    }
}
