/*
 * Shows a countdown of the current network event's session time in minutes and seconds. The
 * component hides itself when the network service is missing or disabled, or when there is no
 * event.
 */
using System;
using System.Collections;
using Moonfrost.Network;
using Moonfrost.Network.MicroServices.Event;
using Moonfrost.Services;
using TMPro;
using UnityEngine;

namespace Moonfrost.UI.Components
{
    public class EventTimeLeftComponent : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _timeLeftText;

        private void OnEnable()
        {
            NetworkService networkService = ServiceLocator.Active.Get<NetworkService>();
            if (networkService is not {Enabled: true})
            {
                gameObject.SetActive(false);
                return;
            }

            NetworkEvent networkEvent = networkService.NetworkEvent;
            if (networkEvent == null)
            {
                gameObject.SetActive(false);
                return;
            }

            StartCoroutine(ShowTimeLeft(networkEvent));
        }

        private IEnumerator ShowTimeLeft(NetworkEvent networkEvent)
        {
            // A single real-time wait is reused. It ignores time scale, so the countdown keeps
            // ticking even when the game's time scale is zero.
            WaitForSecondsRealtime yieldInstruction = new WaitForSecondsRealtime(1f);
            float timeLeft = networkEvent.SessionTimeLeft;
            while (timeLeft > 0f)
            {
                TimeSpan timespan = TimeSpan.FromSeconds(Mathf.Max(timeLeft, 0));
                // Only the minutes and seconds components are shown, so 3725 seconds (1 h 2 min 5
                // s) reads as 02:05.
                _timeLeftText.text = timespan.Minutes.ToString("D2") + ':' + timespan.Seconds.ToString("D2");
                yield return yieldInstruction;
                timeLeft = networkEvent.SessionTimeLeft;
            }
        }
    }
}
