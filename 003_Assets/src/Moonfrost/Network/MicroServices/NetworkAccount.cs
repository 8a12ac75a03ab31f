/*
 * Keeps the credentials for one account login and turns them into requests against the accounts
 * service. SetKey and SetPassword fill the shared login fields that every check, signup and login
 * call reads, so they must run before those calls. SaveLogin and LoadSave mirror the same fields
 * to PlayerPrefs. Login chooses a form with or without the password, stores the returned
 * AccountData and registers its token as a common NetworkClient header. Logout reads that stored
 * token, so it needs a successful Login first. Keys maps each key type to its base type and to a
 * password flag.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Cysharp.Threading.Tasks;
using Moonfrost.Network.DataStructures;
using Moonfrost.Network.QueryForms;
using UnityEngine;

namespace Moonfrost.Network.MicroServices
{
    public class NetworkAccount
    {
        /// <summary>
        /// Set only by a successful Login and cleared by Reset.
        /// </summary>
        private AccountData _accountData;
        /// <summary>
        /// In play mode the base URL comes from NetworkService; outside play mode a fixed base
        /// address is used instead.
        /// </summary>
        private static string URL => Application.isPlaying ? NetworkService.ACCOUNTS_API_URL : "https://account.gamestudio.example";

        // --------------------------------- LOGIN INFO
        private Keys.BaseType _baseType;
        private Keys.KeyType _keyType;
        private string _key;
        /// <summary>
        /// Set by SetPassword to a hex digest or restored by LoadSave; the plain text is not kept.
        /// </summary>
        private string _password;
        /// <summary>
        /// Decides in Login whether the password form is sent; only SetPassword and LoadSave can
        /// turn it on.
        /// </summary>
        private bool _sendPassword;

        // --------------------------------- GETTERS 
        public AccountData AccountData => _accountData;

        /// <summary>
        /// Clears the account data and credentials, so Login sends the form without a password
        /// until SetPassword runs again. The key type and base type keep their previous values.
        /// </summary>
        public void Reset()
        {
            _accountData = null;
            _key = null;
            _password = null;
            _sendPassword = false;
        }

        /// <summary>
        /// The base type is looked up in Keys.KeyBaseType, where email gives strong and duid gives
        /// weak.
        /// </summary>
        public void SetKey(Keys.KeyType keyType, string key)
        {
            _keyType = keyType;
            _key = key;
            _baseType = Keys.KeyBaseType[_keyType];
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-256 and stores the 32-byte digest as 64 lowercase hex
        /// characters, two per byte through the x2 format, so a byte of 10 becomes 0a. A null pass
        /// makes Encoding.GetBytes throw.
        /// </summary>
        public void SetPassword(string pass)
        {
            SHA256Managed crypt = new SHA256Managed();
            byte[] crypto = crypt.ComputeHash(Encoding.UTF8.GetBytes(pass));
            StringBuilder s = new StringBuilder();
            foreach (var b in crypto)
            {
                s.Append(b.ToString("x2"));
            }
            _password = s.ToString();
            _sendPassword = true;
        }

        /// <summary>
        /// Writes the five login fields under their field names, which nameof keeps in step with
        /// LoadSave's reads. Enums are stored as ints and the flag as 1 or 0.
        /// </summary>
        public void SaveLogin()
        {
            PlayerPrefs.SetInt(nameof(_baseType), (int) _baseType);
            PlayerPrefs.SetInt(nameof(_keyType), (int) _keyType);
            PlayerPrefs.SetString(nameof(_key), _key);
            PlayerPrefs.SetString(nameof(_password), _password);
            PlayerPrefs.SetInt(nameof(_sendPassword), _sendPassword ? 1 : 0);
        }

        /// <summary>
        /// Restores the login only when all five keys exist. If any key is missing, the fields stay
        /// unchanged, a warning is logged and false is returned.
        /// </summary>
        public bool LoadSave()
        {
            if (PlayerPrefs.HasKey(nameof(_baseType)) &&
                PlayerPrefs.HasKey(nameof(_keyType)) &&
                PlayerPrefs.HasKey(nameof(_key)) &&
                PlayerPrefs.HasKey(nameof(_password)) &&
                PlayerPrefs.HasKey(nameof(_sendPassword)))
            {
                // The int casts depend on the enum order staying as it was when saved; reordering
                // KeyType or BaseType would restore a different value.
                _baseType = (Keys.BaseType) PlayerPrefs.GetInt(nameof(_baseType));
                _keyType = (Keys.KeyType) PlayerPrefs.GetInt(nameof(_keyType));
                _key = PlayerPrefs.GetString(nameof(_key));
                _password = PlayerPrefs.GetString(nameof(_password));
                _sendPassword = PlayerPrefs.GetInt(nameof(_sendPassword)) == 1;
                return true;
            }

            Debug.LogWarning("[MF][NetworkAccount] No Saved Data to load");
            return false;
        }

        /// <summary>
        /// Posts the key type name and key; only status 200 counts as success, and a null response
        /// compares as not 200.
        /// </summary>
        public async UniTask<bool> CheckWaitlist()
        {
            var loginData = new WaitlistCheckForm(_keyType.ToString(), _key);

            Debug.LogWarning(loginData.ToString());
            var response = await NetworkClient.ProcessAsync(HttpMethod.Post, URL + "/users/wait/checkKey", loginData.ToString(), null, false);

            return (int?) response?.StatusCode == 200;
        }

        /// <summary>
        /// Status 423 is accepted as well as 200; any other code or a null response gives false.
        /// </summary>
        public async UniTask<bool> CheckAvailablity()
        {
            var loginData = new LoginCheckForm(_baseType.ToString(), _keyType.ToString(), _key);
            var request = NetworkClient.ProcessAsync(HttpMethod.Post, URL + "/users/loginCheck", loginData.ToString(), null, false);
            var result = (await request)?.StatusCode;
            if ((int?) result is 200 or 423)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the raw status so callers can tell codes apart. With no response it returns
        /// default, the HttpStatusCode value 0, which is not a defined status.
        /// </summary>
        public async UniTask<System.Net.HttpStatusCode> CheckAvailablityStrict()
        {
            var loginData = new LoginCheckForm(_baseType.ToString(), _keyType.ToString(), _key);
            var request = NetworkClient.ProcessAsync(HttpMethod.Post, URL + "/users/loginCheck", loginData.ToString(), null, false);
           
            return (await request)?.StatusCode ?? default;
        }
        
      

        /// <summary>
        /// Same form as CheckAvailablity, but posted to the weak check endpoint and accepting only
        /// 200.
        /// </summary>
        public async UniTask<bool> CheckAvailablityWeak()
        {
            var loginData = new LoginCheckForm(_baseType.ToString(), _keyType.ToString(), _key);
            var request = NetworkClient.ProcessAsync(HttpMethod.Post, URL + "/users/loginCheckWeak", loginData.ToString(), null, false);
            return (int?) (await request)?.StatusCode == 200;
        }

        /// <summary>
        /// Sends the current key as key 1 and a Steam key built from steamId as key 2; succeeds
        /// only on 200.
        /// </summary>
        public async UniTask<bool> DoubleCheckProcessSteam(string steamId)
        {
            var loginData = new DoubleCheckForm(_keyType.ToString(), _key, Keys.KeyType.steam.ToString(), steamId);
            var request = NetworkClient.ProcessAsync(HttpMethod.Post, URL + "/users/loginCheck_double", loginData.ToString(), null, false);
            return (int?) (await request)?.StatusCode == 200;
        }

        /// <summary>
        /// Sends _key as the email field with the hashed password, so SetKey and SetPassword must
        /// run first; only 200 is success.
        /// </summary>
        public async UniTask<bool> SetNewPassword()
        {
            var loginData = new SetNetPasswordForm(_key, _password);
            var request = NetworkClient.ProcessAsync(HttpMethod.Post, URL + "/users/newpassword", loginData.ToString(), null, false);
            return (int?) (await request)?.StatusCode == 200;
        }

        /// <summary>
        /// Unlike the check calls, the signup and attach calls return the whole ResponseStruct, so
        /// callers can read both the code and the message.
        /// </summary>
        public async UniTask<ResponseStruct> SignupStrong()
        {
            var form = new SignupStrongForm(_keyType.ToString(), _key, _password);
            var request = NetworkClient.SendRequestStruct(HttpMethod.Post, URL + "/users/signup_strong", form.ToString());
            return await request;
        }

        /// <summary>
        /// Posts to the same signup_strong endpoint as SignupStrong, but the JSON has no password
        /// field.
        /// </summary>
        public async UniTask<ResponseStruct> SignupStrongNoPassword()
        {
            var form = new SignupStrongNoPassForm(_keyType.ToString(), _key);
            var request = NetworkClient.SendRequestStruct(HttpMethod.Post, URL + "/users/signup_strong", form.ToString());
            return await request;
        }

        public async UniTask<ResponseStruct> SignupWeak()
        {
            var form = new SignupWeakForm(_keyType.ToString(), _key);
            var request = NetworkClient.SendRequestStruct(HttpMethod.Post, URL + "/users/signup_weak", form.ToString());
            return await request;
        }

        /// <summary>
        /// The current key goes in as the first pair and the argument as the second, linking them
        /// in that order.
        /// </summary>
        public async UniTask<ResponseStruct> AttachKey(Keys.KeyType keyType, string key)
        {
            var form = new AttachKeyForm(_keyType.ToString(), _key, keyType.ToString(), key);
            var request = NetworkClient.SendRequestStruct(HttpMethod.Post, URL + "/users/acc_attach", form.ToString());
            return await request;
        }

        /// <summary>
        /// The body carries only the new name and no key.
        /// </summary>
        public async UniTask<ResponseStruct> UpdateUsername(string username)
        {
            var form = new UsernameChangeForm(username);
            var request = NetworkClient.SendRequestStruct(HttpMethod.Post, URL + "/users/username", form.ToString());
            return await request;
        }

        /// <summary>
        /// Returns null for any non-200 code; otherwise the message is parsed as JSON into
        /// CheckConfirmStatus.
        /// </summary>
        public async UniTask<CheckConfirmStatus> CheckConfirmation()
        {
            var request = NetworkClient.SendRequestStruct(HttpMethod.Get, URL + "/users/checkconfirm", "");
            var result = await request;
            if (result.code != 200)
            {
                return null;
            }

            return JsonUtility.FromJson<CheckConfirmStatus>(result.message);
        }

        /// <summary>
        /// Sends an empty body and only logs the reply message; nothing reaches the caller.
        /// </summary>
        public async UniTask RequestConfirmResend()
        {
            var request = NetworkClient.SendRequestStruct(HttpMethod.Post, URL + "/users/confirmResend", "");
            var result = await request;
            Debug.LogWarning(result.message);
        }

        /// <summary>
        /// Reuses SetNetPasswordForm with the current key as email and the stored password value,
        /// which is null after Reset or before SetPassword. The response is awaited and discarded.
        /// </summary>
        public async UniTask RequestPasswordReset()
        {
            var loginData = new SetNetPasswordForm(_key, _password);
            var request = NetworkClient.ProcessAsync(HttpMethod.Post, URL + "/users/passwordReset", loginData.ToString(), null, false);
            await request;
        }

        public async UniTask<bool> IsPasswordReadyToReset()
        {
            var request = NetworkClient.SendRequestStruct(HttpMethod.Get, URL + "/users/readyToReset?email=" + Uri.EscapeDataString(_key ?? string.Empty), "");
            var result = await request;
            // A non-200 code gives false; otherwise the result is the status field of the parsed
            // reply.
            if (result.code != 200)
            {
                return false;
            }

            return JsonUtility.FromJson<CheckConfirmStatus>(result.message).status;
        }

        /// <summary>
        /// Both forms carry the base type, key type and key; the password form is chosen only when
        /// _sendPassword is set.
        /// </summary>
        public async UniTask<AccountData> Login()
        {
            string form_q ;
            if (_sendPassword)
            {
                var loginData_p = new LoginFormPassword(_baseType.ToString(), _keyType.ToString(), _key, _password);
                form_q = loginData_p.ToString();
            }
            else
            {
                var loginData = new LoginForm(_baseType.ToString(), _keyType.ToString(), _key);
                form_q = loginData.ToString();
            }

            var resultStruct = await NetworkClient.SendRequestStruct(HttpMethod.Post, URL + "/users/login", form_q, null);
            // On a non-200 code, null is returned and the stored account data and headers stay as
            // they were.
            if (resultStruct.code != 200)
            {
                return null;
            }

            var result = resultStruct.message;
            var data = JsonUtility.FromJson<AccountData>(result);
            _accountData = data;
            // Registering the token after storing the data lets later NetworkClient requests carry
            // it.
            NetworkClient.AddCommonHeader("token", data.token);
            return data;
        }

        /// <summary>
        /// Reads the token from the data Login stored, so calling it before a successful Login
        /// throws a NullReferenceException. It returns the raw response and leaves _accountData in
        /// place.
        /// </summary>
        public async UniTask<string> Logout()
        {
            var logoutData = new LogoutForm(_accountData.token);
            var request = NetworkClient.SendRequest(HttpMethod.Post, URL + "/users/logout", logoutData.ToString());
            var result = await request;
            return result;
        }

        /// <summary>
        /// Requests the config of type main with an empty header dictionary and returns the raw
        /// response text for the caller to parse.
        /// </summary>
        public async UniTask<string> LoadMainConfigs()
        {
            var headers = new System.Collections.Generic.Dictionary<string, string>();

            var url = URL + "/users/config?type=main";
            var request = NetworkClient.SendRequest(HttpMethod.Get, url, "", headers);
            var result = await request;
            return result;
        }
    }

    /// <summary>
    /// Static lookup tables keyed by key type, built once in the static constructor.
    /// </summary>
    public static class Keys
    {
        private static System.Collections.Generic.Dictionary<KeyType, bool> _requiredPasswordDictionary;
        private static System.Collections.Generic.Dictionary<KeyType, BaseType> _keyBaseType;

        public static System.Collections.Generic.Dictionary<KeyType, bool> RequiredPasswordDictionary
        {
            get => _requiredPasswordDictionary;
        }

        public static System.Collections.Generic.Dictionary<KeyType, BaseType> KeyBaseType
        {
            get => _keyBaseType;
        }

        static Keys()
        {
            // Every key type currently maps to false.
            _requiredPasswordDictionary = new System.Collections.Generic.Dictionary<KeyType, bool>
            {
                {KeyType.duid, false},
                {KeyType.email, false},
                {KeyType.steam, false},
                
            };

            // SetKey indexes this table, so each new KeyType needs an entry here or SetKey throws
            // KeyNotFoundException.
            _keyBaseType = new System.Collections.Generic.Dictionary<KeyType, BaseType>
            {
                {KeyType.email, BaseType.strong},
                {KeyType.duid, BaseType.weak},
                {KeyType.steam, BaseType.strong},
            };
        }

        /// <summary>
        /// Names are sent as text through ToString and int values are saved by SaveLogin, so
        /// renaming changes the request text and reordering changes what saved values mean.
        /// </summary>
        public enum KeyType
        {
            duid,
            email,
            steam
        }

        public enum BaseType
        {
            weak,
            strong
        }
    }
}
