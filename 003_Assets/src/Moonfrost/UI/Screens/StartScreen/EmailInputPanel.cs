/*
 * Drives the email-first sign-in form, where one confirm button walks the player from entering an
 * email to one of several outcomes: typing a password, creating an account, setting a new
 * password, or being signed in through Steam. The three flags _passwordOpened, _createNewAccount
 * and _setNewPassword record which step the form is on, and OnConfirmPress reads them to pick the
 * next call. Each network step awaits a NetworkAccount call, and when it fails it writes text to
 * the error panel and stops the loading icon itself. A successful login raises OnLoginSuccessful
 * for the owning screen. The guest button takes a separate device-keyed path that ends in the same
 * login.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Moonfrost.Network.DataStructures;
using Moonfrost.Network.MicroServices;
using Moonfrost.Services;
using Moonfrost.Services.Steam;
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using System.Net;
using Moonfrost.Network;

namespace Moonfrost.UI.Screens.StartScreen
{
    public class EmailInputPanel : MonoBehaviour
    {
        private const string LAST_EMAIL_USED_KEY = "LastEmailUsed";
        private const string LAST_PASS_USED_KEY = "LastPasswordUsed";

        [SerializeField] private TMP_InputField _emailInput;
        [SerializeField] private TMP_InputField _usernameInput;
        [SerializeField] private TMP_InputField _passwordInput;
        [SerializeField] private List<TMP_InputField> _passwordRepeatInputs;
        [SerializeField] private LoadingIcon _loadingIcon;
        [SerializeField] private EmailConfirmationPanel _emailValidationPanel;
        [SerializeField] private RectTransform _errorPanel;
        [SerializeField] private TextMeshProUGUI _errorText;

        [SerializeField] private Button _loginButton;
        [SerializeField] private Button _removeEmailButton;
        [SerializeField] private Button _backButton;

        public event Action OnLoginSuccessful;
        public event Action BackButtonPress;

        private NetworkService _networkService;
        private SteamSessionService _steamService;

        /// <summary>
        /// True once the email has been accepted and a password field is shown, so OnConfirmPress
        /// stops re-checking the email and submits a password instead.
        /// </summary>
        private bool _passwordOpened;
        /// <summary>
        /// Set when the email was not found in the regular flow, so ProcessLogin reads the repeated
        /// password fields and signs up before logging in.
        /// </summary>
        private bool _createNewAccount;
        /// <summary>
        /// Set by the reset flow, and it takes precedence over the normal login branch in
        /// OnConfirmPress.
        /// </summary>
        private bool _setNewPassword;

        /// <summary>
        /// Resets the form to its first step each time the panel is shown, so a half-finished
        /// password or reset step is not kept across showings.
        /// </summary>
        private void OnEnable()
        {
            SetInitialState();
            _networkService = ServiceLocator.Active.Get<NetworkService>();
            _steamService = ServiceLocator.Active.Get<SteamSessionService>();
            _backButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows only the email field and the confirm button, and clears all three step flags.
        /// </summary>
        private void SetInitialState()
        {
            _emailInput.interactable = true;
            _passwordInput.gameObject.SetActive(false);
            SetPasswordRepeatStates(false);
            _loginButton.gameObject.SetActive(true);
            _emailValidationPanel.gameObject.SetActive(false);
            _usernameInput.gameObject.SetActive(false);
            _errorPanel.gameObject.SetActive(false);
            _passwordOpened = false;
            _createNewAccount = false;
            _setNewPassword = false;
            _removeEmailButton.gameObject.SetActive(false);
            _passwordInput.gameObject.SetActive(false);
        }

        #region UI

        /// <summary>
        /// Hides the error panel and starts the spinner before any branch runs. Each branch stops
        /// the spinner when it fails or waits for input. The exception is a successful login, which
        /// leaves the spinner running and hands off to OnLoginSuccessful.
        /// </summary>
        public void OnConfirmPress()
        {
            var email = _emailInput.text;

            _errorPanel.gameObject.SetActive(false);

            _loadingIcon.StartLoading();

            if (!_passwordOpened)
            {
                CheckAccount(email);
            }
            else
            {
                // password is opened
                if (_setNewPassword)
                {
                    // reset password flow
                    ProcessSetNewPassword();
                }
                else
                {
                    // do normal login flow
                    ProcessLogin();
                }
            }
        }

        /// <summary>
        /// Returns to the email step without clearing the typed email, so it can be edited. Unlike
        /// SetInitialState, it leaves the confirmation panel and the login button as they are.
        /// </summary>
        public void OnRemoveBTNPress()
        {
            _passwordOpened = false;
            _createNewAccount = false;
            _setNewPassword = false;
            SetPasswordRepeatStates(false);
            _passwordInput.gameObject.SetActive(false);
            _emailInput.interactable = true;
            _errorPanel.gameObject.SetActive(false);
            _usernameInput.gameObject.SetActive(false);
            _loadingIcon.StopLoading();
            _removeEmailButton.gameObject.SetActive(false);
        }

        public void OnBackBTNPress()
        {
            BackButtonPress?.Invoke();
        }

        /// <summary>
        /// Sends the reset request without waiting for it and at once swaps to the confirmation
        /// panel in reset-password mode.
        /// </summary>
        public void OnResetPasswordBTNPress()
        {
            _networkService.NetworkAccount.RequestPasswordReset().Forget();
            SetEmailValidationPanel(true);
        }

        #endregion

        #region Reset Password Flow

        /// <summary>
        /// Swaps between the code confirmation panel and the email/password form. Handlers are
        /// added on true and removed on false, so calls must alternate; two true calls in a row
        /// would subscribe each handler twice. The false branch re-shows the single password field,
        /// so any caller that needs it hidden must hide it after this call.
        /// </summary>
        public void SetEmailValidationPanel(bool state)
        {
            if (state)
            {
                _emailInput.gameObject.SetActive(false);
                _passwordInput.gameObject.SetActive(false);
                _loginButton.gameObject.SetActive(false);
                _removeEmailButton.gameObject.SetActive(false);
                _errorPanel.gameObject.SetActive(false);

                _emailValidationPanel.gameObject.SetActive(true);

                _emailValidationPanel.OnConfirmationSuccessful += OnPasswordEmailValidated;
                _emailValidationPanel.OnConfirmationClose += OnPasswordResetCancel;
                _emailValidationPanel.Initialize(EmailConfirmationType.ResetPasswordEmail);
            }
            else
            {
                _emailValidationPanel.gameObject.SetActive(false);
                _emailValidationPanel.OnConfirmationSuccessful -= OnPasswordEmailValidated;
                _emailValidationPanel.OnConfirmationClose -= OnPasswordResetCancel;

                _emailInput.gameObject.SetActive(true);
                _loginButton.gameObject.SetActive(true);
                _passwordInput.gameObject.SetActive(true);
                _removeEmailButton.gameObject.SetActive(true);
            }
        }

        private void OnPasswordResetCancel()
        {
            SetEmailValidationPanel(false);
        }

        #endregion

        #region Account Check

        private async void CheckAccount(string email)
        {
            //remove redundant spaces and capitals
            email = email.Trim().ToLower();

            //null checking
            if (string.IsNullOrEmpty(email))
            {
                SetErrorResponse("Email is Required");
                _loadingIcon.StopLoading();
                return;
            }
            
            // The availability checks that follow take no email argument, so the key is set before
            // them.
            _networkService.NetworkAccount.SetKey(Keys.KeyType.email, email);

            if (_steamService.IsInitialized)
            {
                await CheckAccountSteam();
            }
            else
            {
                await CheckAccountRegular();
            }
        }

        /// <summary>
        /// With Steam, NotFound leads to creating an account for a waitlisted email, and OK and
        /// Locked both lead to verifying that the existing account belongs to this Steam ID. Any
        /// other status is shown as a connection problem.
        /// </summary>
        private async UniTask CheckAccountSteam()
        {
            var checkResult = await _networkService.NetworkAccount.CheckAvailablityStrict();

            switch (checkResult)
            {
                case HttpStatusCode.NotFound:
                    await ProceedWithWaitlistCheckSteam();
                    break;
                case HttpStatusCode.OK:
                case HttpStatusCode.Locked:
                    await ProceedWithDoubleCheckSteam();
                    break;
                default:
                    SetErrorResponse("Network connection issue");
                    _loadingIcon.StopLoading();
                    break;
            }
        }

        /// <summary>
        /// The Steam key is attached and a login attempted only when the server confirms the
        /// account matches the current Steam ID.
        /// </summary>
        private async UniTask ProceedWithDoubleCheckSteam()
        {
            if (await _networkService.NetworkAccount.DoubleCheckProcessSteam(_steamService.Id))
            {
                _networkService.NetworkAccount.SetKey(Keys.KeyType.steam, _steamService.Id);
                await TryLogin();
            }
            else
            {
                SetErrorResponse("Acount not associated with current SteamID");
                _loadingIcon.StopLoading();
            }
        }

        /// <summary>
        /// Creates a password-less account for a waitlisted email in this order: set the Steam key,
        /// sign up, attach the email key, then log in. Any non-200 code stops the chain and shows
        /// the server's message. The email is re-read from the input and normalised the same way as
        /// in CheckAccount.
        /// </summary>
        private async UniTask ProceedWithWaitlistCheckSteam()
        {
            if (!await CheckWaitlist())
            {
                SetErrorResponse("Unknown Account");
                _loadingIcon.StopLoading();
                return;
            }

            _networkService.NetworkAccount.SetKey(Keys.KeyType.steam, _steamService.Id);
            var accountResponse = await _networkService.NetworkAccount.SignupStrongNoPassword();

            if (accountResponse.code != 200)
            {
                SetErrorResponse(accountResponse.message);
                _loadingIcon.StopLoading();
                return;
            }

            accountResponse = await _networkService.NetworkAccount.AttachKey(Keys.KeyType.email, _emailInput.text.Trim().ToLower());

            if (accountResponse.code != 200)
            {
                SetErrorResponse(accountResponse.message);
                _loadingIcon.StopLoading();
                return;
            }
            await TryLogin();
        }

        /// <summary>
        /// Without Steam, NotFound opens account creation. Locked checks whether a pending reset
        /// lets the player set a new password. OK asks for the existing password.
        /// </summary>
        private async UniTask CheckAccountRegular()
        {
            var checkResult = await _networkService.NetworkAccount.CheckAvailablityStrict();
            switch (checkResult)
            {
                case HttpStatusCode.NotFound:
                    await ProceedWithCreateAccount();
                    break;
                case HttpStatusCode.Locked:
                    // Started without awaiting, and OnAccountFrozen stops the spinner itself.
                    OnAccountFrozen().Forget();
                    break;
                case HttpStatusCode.OK:
                    ProceedWithAskingPassword();
                    break;
                default:
                    SetErrorResponse("Network connection issue");
                    _loadingIcon.StopLoading();
                    break;
            }
        }

        #endregion

        #region Login/password Creation

        /// <summary>
        /// Locks the email field while the password is asked for; the remove button is what unlocks
        /// it.
        /// </summary>
        private void ProceedWithAskingPassword()
        {
            _loadingIcon.StopLoading();
            _emailInput.interactable = false;
            _removeEmailButton.gameObject.SetActive(true);
            _passwordInput.gameObject.SetActive(true);
            _passwordOpened = true;
        }

        /// <summary>
        /// Waits for the waitlist call to finish, then shows the username and repeated password
        /// fields for sign-up.
        /// </summary>
        private async UniTask ProceedWithCreateAccount()
        {
            await CheckWaitlist();
            _loadingIcon.StopLoading();
            _emailInput.interactable = false;
            _removeEmailButton.gameObject.SetActive(true);
            _usernameInput.gameObject.SetActive(true);
            SetPasswordRepeatStates(true);
            _passwordOpened = true;
            _createNewAccount = true;
        }

        /// <summary>
        /// Reached from OnPasswordEmailValidated. It shows only the repeated password fields and
        /// marks the reset branch for the next confirm press.
        /// </summary>
        private async UniTask ProceedWithSetPassword()
        {
            await CheckWaitlist();

            _loadingIcon.StopLoading();
            _emailInput.interactable = false;
            _removeEmailButton.gameObject.SetActive(true);
            SetPasswordRepeatStates(true);
            _passwordOpened = true;
            _setNewPassword = true;
        }

        /// <summary>
        /// Checks that the repeated fields match and that the password is at least 8 characters
        /// long: 7 characters are rejected, 8 accepted. It then asks the server to store the
        /// password and, on success, logs in with it.
        /// </summary>
        private async UniTask ProcessSetNewPassword()
        {
            if (!CheckPasswordRepeat())
            {
                SetErrorResponse("Passwords don't match");
                _loadingIcon.StopLoading();
                return;
            }

            // Every repeat field holds the same text at this point, so the first one stands for
            // the password.
            string password = _passwordRepeatInputs[0].text; ;
            if (password.Length < 8)
            {
                SetErrorResponse("Password length too short");
                _loadingIcon.StopLoading();
                return;
            }

            _networkService.NetworkAccount.SetPassword(password);
            var setResult = await _networkService.NetworkAccount.SetNewPassword();
            UnityEngine.Debug.LogWarning(setResult);

            if (setResult) // successful
            {
                await TryLogin();
            }
            else
            {
                SetErrorResponse("Something's wrong. Maybe no access?");
                _loadingIcon.StopLoading();
            }
        }

        /// <summary>
        /// Chooses the password source by step: the repeated fields when creating an account, the
        /// single field otherwise. A new account is signed up with that password before the shared
        /// login. The optional username is sent after TryLogin returns, whatever its result. By
        /// then, on success, OnLoginSuccessful has already fired.
        /// </summary>
        private async UniTask ProcessLogin()
        {
            string password;
            if (_createNewAccount)
            {
                if (!CheckPasswordRepeat())
                {
                    SetErrorResponse("Passwords don't match");
                    _loadingIcon.StopLoading();
                    return;
                }
                else
                {
                    password = _passwordRepeatInputs[0].text;
                }
            }
            else
            {
                password = _passwordInput.text;
            }

            if (password.Length < 8)
            {
                SetErrorResponse("Password length too short");
                _loadingIcon.StopLoading();
                return;
            }

            _networkService.NetworkAccount.SetPassword(password);
            if (_createNewAccount)
            {
                var creationResult = await _networkService.NetworkAccount.SignupStrong();

                if (creationResult.code != 200)
                {
                    SetErrorResponse(creationResult.message);
                    _loadingIcon.StopLoading();
                    return;
                }
            }

            await TryLogin();

            if (!string.IsNullOrEmpty(_usernameInput.text))
            {
                await _networkService.NetworkAccount.UpdateUsername(_usernameInput.text);
            }
        }

        /// <summary>
        /// Treats a non-null result from Login as success and reports any other result as a wrong
        /// email or password.
        /// </summary>
        private async UniTask TryLogin()
        {
            bool loginResult = await _networkService.NetworkAccount.Login() != null;
            if (loginResult)
            {
                OnLoginFinished(true, String.Empty);
            }
            else
            {
                OnLoginFinished(false, "Wrong Email or Password");
            }
        }

        /// <summary>
        /// On failure, shows the login button again, stops the spinner and displays the message. On
        /// success, the spinner is left for the next screen.
        /// </summary>
        private void OnLoginFinished(bool result, string response)
        {
            if (result)
            {
                OnLoginSuccessful?.Invoke();
                _errorPanel.gameObject.SetActive(false);
                _networkService.NetworkAccount.SaveLogin();
            }
            else
            {
                _loginButton.gameObject.SetActive(true);
                _loadingIcon.StopLoading();
                SetErrorResponse(response);
            }
        }
        #endregion

        #region Account Validation / Error

        /// <summary>
        /// Runs for a Locked account in the regular flow. If a reset is already pending, it goes
        /// straight to setting a new password; otherwise it reports the account as frozen. The
        /// spinner is stopped in both cases.
        /// </summary>
        private async UniTask OnAccountFrozen()
        {
            var result = await _networkService.NetworkAccount.IsPasswordReadyToReset();

            if (result)
            {
                OnPasswordEmailValidated();
            }
            else
            {
                SetErrorResponse("Account is frozen!");
            }
            _loadingIcon.StopLoading();
            
        }

        /// <summary>
        /// Order matters here. SetEmailValidationPanel(false) re-shows the single password field,
        /// so that field and the username field are hidden after it, leaving only the repeated
        /// fields that ProceedWithSetPassword shows.
        /// </summary>
        private void OnPasswordEmailValidated()
        {
            SetEmailValidationPanel(false);
            ProceedWithSetPassword().Forget();

            _passwordInput.gameObject.SetActive(false);
            _usernameInput.gameObject.SetActive(false);
        }

        #endregion

        /// <summary>
        /// Shows the panel and replaces its text. It does not stop the spinner, so callers do that
        /// themselves.
        /// </summary>
        public void SetErrorResponse(string loginResponse)
        {
            _errorPanel.gameObject.SetActive(true);
            _errorText.text = loginResponse;
        }

        #region Utils

        /// <summary>
        /// Enables and shows, or disables and hides, every repeated password field together.
        /// </summary>
        private void SetPasswordRepeatStates(bool repeatStates)
        {
            foreach (var passInput in _passwordRepeatInputs)
            {
                passInput.interactable = repeatStates;
                passInput.gameObject.SetActive(repeatStates);
            }
        }

        /// <summary>
        /// Compares every field against the first, so with a single field the result is always
        /// true. There must be at least one entry in _passwordRepeatInputs.
        /// </summary>
        private bool CheckPasswordRepeat()
        {
            var password = _passwordRepeatInputs[0].text;

            for (int i = 1; i < _passwordRepeatInputs.Count; i++)
            {
                if (password != _passwordRepeatInputs[i].text)
                {
                    return false;
                }
            }

            return true;
        }

        private async UniTask<bool> CheckWaitlist()
        {
            return await _networkService.NetworkAccount.CheckWaitlist();
        }

        private async UniTask<bool> CheckIfEmailExists()
        {
            return await _networkService.NetworkAccount.CheckAvailablity();
        }
        #endregion

        public void OnGuestPress()
        {
            _errorPanel.gameObject.SetActive(false);
            _loadingIcon.StartLoading();
            ProcessGuest();
        }

        /// <summary>
        /// Keys the guest account by the device id. If no account exists for it, one is created
        /// with SignupWeak, and then the same TryLogin is used. A non-200 sign-up shows the server
        /// message and stops.
        /// </summary>
        private async void ProcessGuest()
        {
            _networkService.NetworkAccount.SetKey(Keys.KeyType.duid, AccountData.DUID);

            var guestAccount = await _networkService.NetworkAccount.CheckAvailablityWeak();
            if (!guestAccount)
            {
                var accountCreation = await _networkService.NetworkAccount.SignupWeak();

                if (accountCreation.code != 200)
                {
                    SetErrorResponse(accountCreation.message);
                    _loadingIcon.StopLoading();
                    return;
                }
            }

            await TryLogin();
        }
    }
}
