using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Moonfrost.Network;
using Moonfrost.Network.DataStructures;
using Moonfrost.Network.MicroServices;
using Moonfrost.Services;
using Moonfrost.StandInServer;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Moonfrost.Tests
{
    /// <summary>The start screen's account panels against the server stand-in, driven as the player does.</summary>
    [Collection("ServiceLocator")]
    public sealed class AccountTests : IDisposable
    {
        private const string Screen = "StartScreen(Clone)";
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "moonfrost-account-" + Guid.NewGuid().ToString("N"));
        private readonly GameServer _server;
        private readonly AccountServiceConfig _accountConfig;
        private readonly string _accountUrl;

        public AccountTests()
        {
            Directory.CreateDirectory(_dataPath);
            Application.persistentDataPath = _dataPath;
            PlayerLoopRunner.InstallContext();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new GameServer(port);
            _server.Start();
            // The Moonfrost/Network/Config asset names the account server; it points at this one.
            _accountConfig = Addressables.LoadAssetAsync<NetworkConfiguration>(NetworkService.NETWORK_CONFIG_PATH).WaitForCompletion().AccountServiceConfig;
            _accountUrl = _accountConfig.accountServiceURL;
            _accountConfig.accountServiceURL = _server.BaseUrl;
        }

        public void Dispose()
        {
            Quit();
            _accountConfig.accountServiceURL = _accountUrl;
            _server.Dispose();
            Directory.Delete(_dataPath, true);
        }

        [Fact]
        public void SignUpRefusesBadPasswordsThenConfirmsTheEmailEntersTheWorldAndSavesToTheCloud()
        {
            Boot();
            Type("EmailInput/EmailField", "ada@example.org");
            Click("EmailInput/LoginButton");
            RunUntil(() => Active("EmailInput/NewPasswordField"));

            Type("EmailInput/NewPasswordField", "short");
            Type("EmailInput/RepeatPasswordField", "short");
            Click("EmailInput/LoginButton");
            Assert.Equal("Password length too short", Text("EmailInput/ErrorPanel/ErrorText"));
            Type("EmailInput/RepeatPasswordField", "shorter");
            Click("EmailInput/LoginButton");
            Assert.Equal("Passwords don't match", Text("EmailInput/ErrorPanel/ErrorText"));

            Type("EmailInput/UsernameField", "Ada");
            Type("EmailInput/NewPasswordField", "correct horse");
            Type("EmailInput/RepeatPasswordField", "correct horse");
            Click("EmailInput/LoginButton");
            RunUntil(() => Active("EmailConfirmation/ContinueButton"));
            Click("EmailConfirmation/ContinueButton");
            RunUntil(() => Active("ServerSelection") && Text("ServerSelection/EnvironmentText") == "World : local");

            Click("ServerSelection/EnterButton");
            PickTheFarmer();
            string uid = ServiceLocator.Active.Get<NetworkService>().NetworkIdentity.identityData.player.uid;
            Assert.Null(_server.CharacterProfile(uid));
            // The username given at sign-up, the world's environment and the account's shards on the HUD.
            Assert.Equal("Ada", GameObject.Find("DebugLabels(Clone)").transform.Find("Username").GetComponent<TMP_Text>().text);
            Assert.Equal("Environment : local", GameObject.Find("DebugLabels(Clone)").transform.Find("Environment").GetComponent<TMP_Text>().text);
            Assert.Equal("0", GameObject.Find("EventTimer(Clone)").transform.Find("Shards").GetComponent<TMP_Text>().text);
            // The HUD's event timer counts down the event the server's /event/ping names (a week: mm:ss of its last hour).
            Assert.Matches(@"^\d\d:\d\d$", GameObject.Find("EventTimer(Clone)").transform.Find("TimeLeft").GetComponent<TMP_Text>().text);
            // The save loop sends the profile every `pingseconds` (30) of the world the server lists.
            RunUntil(() => _server.CharacterProfile(uid) != null, 1200);
            Assert.Contains("Farmer", _server.CharacterProfile(uid));
        }

        [Fact]
        public void TheRememberedLoginLogsInByItselfAndTheWorldBringsBackTheCloudCharacter()
        {
            Boot();
            Click("EmailInput/GuestButton");
            RunUntil(() => Active("ServerSelection") && Text("ServerSelection/EnvironmentText") == "World : local");
            Click("ServerSelection/EnterButton");
            PickTheFarmer();
            Quit();

            Boot();
            RunUntil(() => Active("ServerSelection") && Text("ServerSelection/EnvironmentText") == "World : local");
            Assert.False(Active("EmailInput"));
            Click("ServerSelection/SignOutButton");
            RunUntil(() => Active("EmailInput/GuestButton"));
            Assert.False(Active("ServerSelection"));

            Click("EmailInput/GuestButton");
            RunUntil(() => Active("ServerSelection") && Text("ServerSelection/EnvironmentText") == "World : local");
            Click("ServerSelection/EnterButton");
            RunUntil(() => ServiceLocator.Active.Get<Moonfrost.Character.CharacterMaster>()?.CharacterGameObject != null);
            Assert.Null(GameObject.Find("CharacterSelection(Clone)"));
            Assert.Equal("Farmer", ServiceLocator.Active.Get<Moonfrost.PlayerData.PlayerProfile>().AvatarId);

            // Selling the seeds (10 coins) is recorded by the analytics service ("local" world: sent and logged)
            // and contributed to the leaderboard in the next 10-second batch.
            var log = new System.Collections.Generic.List<string>();
            Action<LogType, string> onLogged = (type, text) => log.Add(text);
            Debug.Logged += onLogged;
            RunUntil(() => GameObject.Find("Hotbar(Clone)") != null);
            GameObject.Find("Hotbar(Clone)").transform.Find("InventoryButton").GetComponent<Button>().onClick.Invoke();
            RunUntil(() => GameObject.Find("Inventory(Clone)") != null);
            PointerDown("Inventory(Clone)/Slots/Slot3");
            PointerDown("Inventory(Clone)/SellStack");
            Debug.Logged -= onLogged;
            Assert.Contains("[Analytics] sold {itemName=Carrot Seeds, sellprice=10}", log);
            Assert.Contains("ANX event \"sold\", parameters = \"(itemName, Carrot Seeds),(sellprice, 10)\"", log);
            string uid = ServiceLocator.Active.Get<NetworkService>().NetworkIdentity.identityData.player.uid;
            RunUntil(() => _server.ContributionTotal(uid, "earn", "") == 10);
        }

        private static void PointerDown(string path)
        {
            Transform target = GameObject.Find(path.Substring(0, path.IndexOf('/'))).transform.Find(path.Substring(path.IndexOf('/') + 1));
            foreach (UnityEngine.EventSystems.IPointerDownHandler handler in target.GetComponents<UnityEngine.EventSystems.IPointerDownHandler>())
            {
                handler.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            }
            EngineLoop.Frames(1);
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndThePasswordResetPanelSetsANewOne()
        {
            Boot();
            NetworkAccount account = ServiceLocator.Active.Get<NetworkService>().NetworkAccount;
            account.SetKey(Keys.KeyType.email, "bo@example.org");
            account.SetPassword("correct horse");
            Assert.Equal(200, EngineLoop.Run(account.SignupStrong()).code);

            Type("EmailInput/EmailField", "bo@example.org");
            Click("EmailInput/LoginButton");
            RunUntil(() => Active("EmailInput/PasswordField"));
            Type("EmailInput/PasswordField", "wrong horse");
            Click("EmailInput/LoginButton");
            RunUntil(() => Active("EmailInput/ErrorPanel"));
            Assert.Equal("Wrong Email or Password", Text("EmailInput/ErrorPanel/ErrorText"));

            Click("EmailInput/ResetPasswordButton");
            RunUntil(() => Active("EmailConfirmation/ContinueButton"));
            Assert.StartsWith("We sent a password reset link", Text("EmailConfirmation/WindowText"));
            Click("EmailConfirmation/ContinueButton");
            RunUntil(() => Active("EmailInput/NewPasswordField"));
            Type("EmailInput/NewPasswordField", "better horse");
            Type("EmailInput/RepeatPasswordField", "better horse");
            Click("EmailInput/LoginButton");
            // Logged in with the new password; the email, never confirmed, is confirmed first.
            RunUntil(() => Active("EmailConfirmation/ContinueButton"));
            Assert.StartsWith("We sent a confirmation link", Text("EmailConfirmation/WindowText"));
            Click("EmailConfirmation/ContinueButton");
            RunUntil(() => Active("ServerSelection"));

            account.SetPassword("correct horse");
            Assert.Null(EngineLoop.Run(account.Login()));
        }

        private void PickTheFarmer()
        {
            RunUntil(() => GameObject.Find("InfographicScreen(Clone)") != null);
            GameObject.Find("InfographicScreen(Clone)").transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
            RunUntil(() => GameObject.Find("CharacterSelection(Clone)") != null);
            Transform selection = GameObject.Find("CharacterSelection(Clone)").transform;
            selection.Find("Characters/Farmer").GetComponent<Button>().onClick.Invoke();
            EngineLoop.Frames(1);
            selection.Find("ConfirmButton").GetComponent<Button>().onClick.Invoke();
            var characterMaster = ServiceLocator.Active.Get<Moonfrost.Character.CharacterMaster>();
            RunUntil(() => characterMaster.CharacterGameObject != null);
        }

        private static void Boot()
        {
            Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Moonfrost/Boot").WaitForCompletion());
            RunUntil(() => GameObject.Find(Screen) != null && ServiceLocator.Active?.Get<Moonfrost.Debugging.DebuggingMenuService>() != null);
        }

        private static void Quit()
        {
            ServiceLocator.Active?.DestroyAll();
            PlayerLoopRunner.DestroyAll();
            EngineLoop.Frames(1);
        }

        private static Transform Find(string path) => GameObject.Find(Screen).transform.Find(path);

        private static bool Active(string path) => Find(path) != null && Find(path).gameObject.activeInHierarchy;

        private static string Text(string path) => Find(path).GetComponent<TMP_Text>().text;

        private static void Type(string path, string text) => Find(path).GetComponent<TMP_InputField>().text = text;

        private static void Click(string path)
        {
            Find(path).GetComponent<Button>().onClick.Invoke();
            EngineLoop.Frames(1);
        }

        private static void RunUntil(Func<bool> done, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                PlayerLoopRunner.RunFrame();
            }
            Assert.True(done(), "not reached in " + maxFrames + " frames");
        }
    }
}
