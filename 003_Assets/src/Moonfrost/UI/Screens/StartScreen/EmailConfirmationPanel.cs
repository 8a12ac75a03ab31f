/*
 * Runs a start-screen panel that waits for the player to confirm an email, for either registration
 * or a password reset. Initialize must run before any press: it gets the coroutine manager and
 * network service from the service locator, sets the window text and records a send time so the
 * resend button starts locked. Resend and Continue presses run as fire-and-forget UniTasks. Each
 * shows the loading icon and calls the account API for the current type, then restarts the
 * cooldown, raises OnConfirmationSuccessful or shows an error. The cooldown countdown runs as a
 * coroutine on the shared coroutine manager and is stopped on disable or success.
 */
using System;
using System.Collections;
using Cysharp.Threading.Tasks;
using Moonfrost.Network;
using Moonfrost.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.Screens.StartScreen
{
  public class EmailConfirmationPanel : MonoBehaviour
  {
    /// <summary>
    /// PlayerPrefs key holding the last send moment as local DateTime ticks, so the cooldown
    /// carries over when the panel is set up again.
    /// </summary>
    private const string LAST_RESEND_KEY = "CNF_RESEND_TIMESTAMP";
    /// <summary>
    /// Cooldown between resends in seconds; 180 is shown as 03:00.
    /// </summary>
    private const int RESEND_DELTA = 180;

    [SerializeField, ReadOnly(false)] private EmailConfirmationType _emailConfirmationType;

    [SerializeField, TextArea(3, 10)] private string _registrationText;
    [SerializeField, TextArea(3, 10)] private string _resetPassText;

    [SerializeField] private TMP_Text _windowText;

    [SerializeField] private Button _signOutButton;
    [SerializeField] private Button _continueButton;

    [SerializeField] private Button _resendButton;
    [SerializeField] private RectTransform _resendHide;
    [SerializeField] private TMP_Text _resendTimer;

    [SerializeField] private LoadingIcon _loadingIcon;

    [SerializeField] private RectTransform _errorContainer;
    [SerializeField] private TMP_Text _errorText;

    private CoroutineManager _coroutineManager;
    private NetworkService _networkService;
    private Coroutine _timerRoutine;

    public EmailConfirmationType ConfirmationType => _emailConfirmationType;

    public event Action OnConfirmationSuccessful;
    public event Action OnConfirmationClose;


    public void Initialize(EmailConfirmationType type)
    {
      _coroutineManager = ServiceLocator.Active.Get<CoroutineManager>();
      _networkService = ServiceLocator.Active.Get<NetworkService>();

      _emailConfirmationType = type;

      switch (type)
      {
        case EmailConfirmationType.RegistrationEmail:
          _windowText.text = _registrationText;
          break;
        case EmailConfirmationType.ResetPasswordEmail:
          _windowText.text = _resetPassText;
          break;
      }

      // Opening the panel counts as a send, so the full cooldown applies at once.
      PlayerPrefs.SetString(LAST_RESEND_KEY, DateTime.Now.Ticks.ToString());
      SetError(false);
      SetupResendTimer();

      _loadingIcon.StopLoading();
    }

    private void OnDisable()
    {
      // The countdown runs on the coroutine manager, not on this component, so disabling the panel
      // alone would not halt it.
      StopTimer();
    }

    #region Callbacks

    public void OnResendPress()
    {
      ProcessResendPress().Forget();
    }

    public void OnContinuePress()
    {
      ProcessContinuePress().Forget();
    }

    public void OnCancelPress()
    {
      OnConfirmationClose?.Invoke();
    }

    #endregion

    #region Process

    private async UniTask ProcessResendPress()
    {
      SetError(false);

      _loadingIcon.StartLoading();
      // Other enum values send nothing here but still restart the cooldown below.
      switch (_emailConfirmationType)
      {
        case EmailConfirmationType.RegistrationEmail:
          await _networkService.NetworkAccount.RequestConfirmResend();
          break;
        case EmailConfirmationType.ResetPasswordEmail:
          await _networkService.NetworkAccount.RequestPasswordReset();
          break;
      }

      // Written after the await, so the cooldown counts from when the request finished.
      PlayerPrefs.SetString(LAST_RESEND_KEY, DateTime.Now.Ticks.ToString());
      SetupResendTimer();
      _loadingIcon.StopLoading();
    }

    private async UniTask ProcessContinuePress()
    {
      // The loading icon is stopped only in the failure branches; on success it stays on while the
      // listener moves on.
      _loadingIcon.StartLoading();
      switch (_emailConfirmationType)
      {
        case EmailConfirmationType.RegistrationEmail:
          await ProcessContinueAccountRegistrationEmail();
          break;
        case EmailConfirmationType.ResetPasswordEmail:
          await ProcessContinueAccountResetPasswordEmail();
          break;
      }
    }

    private async UniTask ProcessContinueAccountRegistrationEmail()
    {
      bool isConfirmed = (await _networkService.NetworkAccount.CheckConfirmation()).status;

      if (isConfirmed)
      {
        // Updates the cached account data locally to show the email as proven.
        _networkService.NetworkAccount.AccountData.proves.email = true;

        StopTimer();
        OnConfirmationSuccessful?.Invoke();
      }
      else
      {
        _loadingIcon.StopLoading();
        SetError(true, "Email not yet confirmed!");
      }
    }

    private async UniTask ProcessContinueAccountResetPasswordEmail()
    {
      bool isReadyToReset = await _networkService.NetworkAccount.IsPasswordReadyToReset();

      if (isReadyToReset)
      {
        StopTimer();
        OnConfirmationSuccessful?.Invoke();
      }
      else
      {
        _loadingIcon.StopLoading();
        SetError(true, "Email not yet confirmed!");
      }
    }

    #endregion

    #region Error

    private void SetError(bool state, string text = "Something went wrong")
    {
      // Text is written even when hiding, so the next error shown without text reads the default
      // message.
      _errorText.text = text;
      _errorContainer.gameObject.SetActive(state);
    }

    #endregion

    #region Timer

    private void SetResend(int seconds)
    {
      // Zero unlocks the button and hides the overlay; any other value locks it and shows mm:ss,
      // e.g. 125 becomes 02:05.
      if (seconds == 0)
      {
        _resendButton.interactable = true;
        _resendHide.gameObject.SetActive(false);
        return;
      }

      _resendButton.interactable = false;
      _resendTimer.text = TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss");
      _resendHide.gameObject.SetActive(true);
    }

    private void SetupResendTimer()
    {
      DateTime lastResendTime;

      if (PlayerPrefs.HasKey(LAST_RESEND_KEY))
      {
        string savedTicks = PlayerPrefs.GetString(LAST_RESEND_KEY);
        // A non-numeric saved value makes long.Parse throw a FormatException.
        lastResendTime = new DateTime(long.Parse(savedTicks));
      }
      else
      {
        SetResend(0);
        return;
      }

      TimeSpan passedTime = DateTime.Now - lastResendTime;
      // E.g. 50 seconds passed gives 180 - 50 = 130, shown as 02:10. The clamp keeps 0..180, so a
      // clock set backwards caps at 180 and a long gap gives 0.
      int remainingTime = Mathf.Clamp(RESEND_DELTA - (int)passedTime.TotalSeconds, 0, RESEND_DELTA);

      SetResend(remainingTime);

      if (remainingTime > 0)
      {
        // Stops any earlier countdown so two coroutines don't both update the display.
        StopTimer();
        _timerRoutine = _coroutineManager.StartCoroutine(ResendTimer(remainingTime));
      }
    }

    private void StopTimer()
    {
      // The routine must be stopped on the manager that started it; the fallback stops it on this
      // component.
      if (_timerRoutine != null && _coroutineManager != null)
        _coroutineManager.StopCoroutine(_timerRoutine);
      else if (_timerRoutine != null)
        StopCoroutine(_timerRoutine);
    }

    private IEnumerator ResendTimer(int seconds)
    {
      while (seconds > 0)
      {
        // A realtime wait keeps the countdown independent of Time.timeScale.
        yield return new WaitForSecondsRealtime(1);
        seconds--;

        SetResend(seconds);
      }
    }

    #endregion
  }
}
