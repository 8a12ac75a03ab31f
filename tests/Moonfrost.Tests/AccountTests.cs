using System;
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

namespace Moonfrost.Tests
{
    /// <summary>The start screen's account panels against the server stand-in, driven as the player does.</summary>
    [Collection("ServiceLocator")]
    public sealed class AccountTests : PlaySession
    {
        private readonly GameServer _server;
        /// <summary>
        /// The loaded asset is an object that lives beyond this test, so changing its URL would
        /// last into later tests unless the saved original in `_accountUrl` is written back.
        /// </summary>
        private readonly AccountServiceConfig _accountConfig;
        private readonly string _accountUrl;

        public AccountTests()
        {
            _server = NetworkTests.StartServer();
            // The Moonfrost/Network/Config asset names the account server; it points at this one.
            _accountConfig = Addressables.LoadAssetAsync<NetworkConfiguration>(NetworkService.NETWORK_CONFIG_PATH).WaitForCompletion().AccountServiceConfig;
            _accountUrl = _accountConfig.accountServiceURL;
            _accountConfig.accountServiceURL = _server.BaseUrl;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Undoes the constructor's change to the shared asset so that later tests in the same
            // collection get the original address.
            _accountConfig.accountServiceURL = _accountUrl;
            _server.Dispose();
        }

        [Fact]
        public void SignUpRefusesBadPasswordsThenConfirmsTheEmailEntersTheWorldAndSavesToTheCloud()
        {
            // An email the server has never seen makes the panel switch to the new-password
            // fields, which is the sign-up path.
            Boot();
            Type("StartScreen(Clone)/EmailInput/EmailField", "ada@example.org");
            Click("StartScreen(Clone)/EmailInput/LoginButton");
            RunUntil(() => Active("StartScreen(Clone)/EmailInput/NewPasswordField"));

            // Both fields match but are five characters long, so the length check refuses the
            // password.
            Type("StartScreen(Clone)/EmailInput/NewPasswordField", "short");
            Type("StartScreen(Clone)/EmailInput/RepeatPasswordField", "short");
            Click("StartScreen(Clone)/EmailInput/LoginButton");
            Assert.Equal("Password length too short", Text("StartScreen(Clone)/EmailInput/ErrorPanel/ErrorText"));
            // The fields now differ, and the mismatch message replaces the length message even
            // though the first field still holds five characters.
            Type("StartScreen(Clone)/EmailInput/RepeatPasswordField", "shorter");
            Click("StartScreen(Clone)/EmailInput/LoginButton");
            Assert.Equal("Passwords don't match", Text("StartScreen(Clone)/EmailInput/ErrorPanel/ErrorText"));

            // With a username and a matching 13-character password, sign-up goes through and the
            // panel asks for email confirmation.
            Type("StartScreen(Clone)/EmailInput/UsernameField", "Ada");
            Type("StartScreen(Clone)/EmailInput/NewPasswordField", "correct horse");
            Type("StartScreen(Clone)/EmailInput/RepeatPasswordField", "correct horse");
            Click("StartScreen(Clone)/EmailInput/LoginButton");
            RunUntil(() => Active("StartScreen(Clone)/EmailConfirmation/ContinueButton"));
            Click("StartScreen(Clone)/EmailConfirmation/ContinueButton");
            RunUntil(() => Active("StartScreen(Clone)/ServerSelection") && Text("StartScreen(Clone)/ServerSelection/EnvironmentText") == "World : local");

            Click("StartScreen(Clone)/ServerSelection/EnterButton");
            ChooseFarmer(0);
            // Nothing has been uploaded for this player yet, so the server holds no profile for
            // the uid.
            string uid = ServiceLocator.Active.Get<NetworkService>().NetworkIdentity.identityData.player.uid;
            Assert.Null(_server.CharacterProfile(uid));
            // The username given at sign-up, the world's environment and the account's shards on the HUD.
            Assert.Equal("Ada", GameObject.Find("DebugLabels(Clone)").transform.Find("Username").GetComponent<TMP_Text>().text);
            Assert.Equal("Environment : local", GameObject.Find("DebugLabels(Clone)").transform.Find("Environment").GetComponent<TMP_Text>().text);
            // A new account starts with zero shards.
            Assert.Equal("0", GameObject.Find("EventTimer(Clone)").transform.Find("Shards").GetComponent<TMP_Text>().text);
            // The HUD's event timer counts down the event the server's /event/ping names (a week: mm:ss of its last hour).
            Assert.Matches(@"^\d\d:\d\d$", GameObject.Find("EventTimer(Clone)").transform.Find("TimeLeft").GetComponent<TMP_Text>().text);
            // The save loop sends the profile every `pingseconds` (30) of the world the server lists.
            RunUntil(() => _server.CharacterProfile(uid) != null, 1200);
            // The uploaded profile names the avatar chosen by ChooseFarmer(0).
            Assert.Contains("Farmer", _server.CharacterProfile(uid));
        }

        [Fact]
        public void TheRememberedLoginLogsInByItselfAndTheWorldBringsBackTheCloudCharacter()
        {
            // The first session logs in as a guest, picks a farmer and quits. That leaves a
            // remembered login for the second Boot.
            Boot();
            Click("StartScreen(Clone)/EmailInput/GuestButton");
            RunUntil(() => Active("StartScreen(Clone)/ServerSelection") && Text("StartScreen(Clone)/ServerSelection/EnvironmentText") == "World : local");
            Click("StartScreen(Clone)/ServerSelection/EnterButton");
            ChooseFarmer(0);
            Quit();

            // On the second boot the login is remembered, so the email panel is skipped and server
            // selection appears on its own.
            Boot();
            RunUntil(() => Active("StartScreen(Clone)/ServerSelection") && Text("StartScreen(Clone)/ServerSelection/EnvironmentText") == "World : local");
            Assert.False(Active("StartScreen(Clone)/EmailInput"));
            // Signing out forgets the login: the email panel returns and server selection is
            // hidden.
            Click("StartScreen(Clone)/ServerSelection/SignOutButton");
            RunUntil(() => Active("StartScreen(Clone)/EmailInput/GuestButton"));
            Assert.False(Active("StartScreen(Clone)/ServerSelection"));

            // Signing in as a guest again brings back the same character from the server. The
            // character selection screen never appears, and the avatar is the farmer picked in the
            // first session.
            Click("StartScreen(Clone)/EmailInput/GuestButton");
            RunUntil(() => Active("StartScreen(Clone)/ServerSelection") && Text("StartScreen(Clone)/ServerSelection/EnvironmentText") == "World : local");
            Click("StartScreen(Clone)/ServerSelection/EnterButton");
            RunUntil(() => ServiceLocator.Active.Get<Moonfrost.Character.CharacterMaster>()?.CharacterGameObject != null);
            Assert.Null(GameObject.Find("CharacterSelection(Clone)"));
            Assert.Equal("Farmer", ServiceLocator.Active.Get<Moonfrost.PlayerData.PlayerProfile>().AvatarId);

            // Selling the seeds (10 coins) is recorded by the analytics service ("local" world: sent and logged)
            // and contributed to the leaderboard in the next 10-second batch.
            var log = new System.Collections.Generic.List<string>();
            // Collects every log line while the sale happens. Unsubscribing before the asserts
            // keeps later logging out of the list.
            Action<LogType, string> onLogged = (type, text) => log.Add(text);
            Debug.Logged += onLogged;
            RunUntil(() => GameObject.Find("Hotbar(Clone)") != null);
            GameObject.Find("Hotbar(Clone)").transform.Find("InventoryButton").GetComponent<Button>().onClick.Invoke();
            RunUntil(() => GameObject.Find("Inventory(Clone)") != null);
            // Pressing slot 3 and then the sell button sells that slot's stack; the asserts below
            // show it is carrot seeds worth 10.
            PointerDown("Inventory(Clone)/Slots/Slot3");
            PointerDown("Inventory(Clone)/SellStack");
            Debug.Logged -= onLogged;
            // The sale is logged twice in different formats, and both lines must appear.
            Assert.Contains("[Analytics] sold {itemName=Carrot Seeds, sellprice=10}", log);
            Assert.Contains("ANX event \"sold\", parameters = \"(itemName, Carrot Seeds),(sellprice, 10)\"", log);
            string uid = ServiceLocator.Active.Get<NetworkService>().NetworkIdentity.identityData.player.uid;
            // Waits until the server totals 10 for this uid under "earn" with an empty third
            // argument.
            RunUntil(() => _server.ContributionTotal(uid, "earn", "") == 10);
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndThePasswordResetPanelSetsANewOne()
        {
            Boot();
            // Creates the account directly through NetworkAccount, without the UI, so the email
            // already has a password when the screen is used.
            NetworkAccount account = ServiceLocator.Active.Get<NetworkService>().NetworkAccount;
            account.SetKey(Keys.KeyType.email, "bo@example.org");
            account.SetPassword("correct horse");
            Assert.Equal(200, EngineLoop.Run(account.SignupStrong()).code);

            Type("StartScreen(Clone)/EmailInput/EmailField", "bo@example.org");
            Click("StartScreen(Clone)/EmailInput/LoginButton");
            // A known email gets the single password field instead of the sign-up fields.
            RunUntil(() => Active("StartScreen(Clone)/EmailInput/PasswordField"));
            Type("StartScreen(Clone)/EmailInput/PasswordField", "wrong horse");
            Click("StartScreen(Clone)/EmailInput/LoginButton");
            RunUntil(() => Active("StartScreen(Clone)/EmailInput/ErrorPanel"));
            Assert.Equal("Wrong Email or Password", Text("StartScreen(Clone)/EmailInput/ErrorPanel/ErrorText"));

            // Asking for a reset replaces the error with the confirmation panel, worded for a
            // password reset.
            Click("StartScreen(Clone)/EmailInput/ResetPasswordButton");
            RunUntil(() => Active("StartScreen(Clone)/EmailConfirmation/ContinueButton"));
            Assert.StartsWith("We sent a password reset link", Text("StartScreen(Clone)/EmailConfirmation/WindowText"));
            // Three minutes on, Resend sends the reset link again.
            RunUntil(() => Find("StartScreen(Clone)/EmailConfirmation/ResendButton").GetComponent<Button>().interactable, 6000);
            // The resend is confirmed by a log line that ends with the reset endpoint's path.
            var log = new System.Collections.Generic.List<string>();
            Action<LogType, string> onLogged = (type, text) => log.Add(text);
            Debug.Logged += onLogged;
            Click("StartScreen(Clone)/EmailConfirmation/ResendButton");
            RunUntil(() => log.Exists(line => line.EndsWith("/users/passwordReset")));
            Debug.Logged -= onLogged;
            // Continuing after the reset brings back the new-password fields for the chosen new
            // password.
            Click("StartScreen(Clone)/EmailConfirmation/ContinueButton");
            RunUntil(() => Active("StartScreen(Clone)/EmailInput/NewPasswordField"));
            Type("StartScreen(Clone)/EmailInput/NewPasswordField", "better horse");
            Type("StartScreen(Clone)/EmailInput/RepeatPasswordField", "better horse");
            Click("StartScreen(Clone)/EmailInput/LoginButton");
            // Logged in with the new password; the email, never confirmed, is confirmed first.
            RunUntil(() => Active("StartScreen(Clone)/EmailConfirmation/ContinueButton"));
            Assert.StartsWith("We sent a confirmation link", Text("StartScreen(Clone)/EmailConfirmation/WindowText"));
            Click("StartScreen(Clone)/EmailConfirmation/ContinueButton");
            RunUntil(() => Active("StartScreen(Clone)/ServerSelection"));

            // Login returns null here, so the old password no longer works after the reset.
            account.SetPassword("correct horse");
            Assert.Null(EngineLoop.Run(account.Login()));
        }

        /// <summary>
        /// Sets the input field's text property directly; no keystrokes are simulated.
        /// </summary>
        private static void Type(string path, string text) => Find(path).GetComponent<TMP_InputField>().text = text;

        /// <summary>
        /// Uses a limit of 600 unless a test passes a longer one.
        /// </summary>
        private static void RunUntil(Func<bool> done) => RunUntil(done, 600);
    }
}
