/*
 * Shows the world clock as 12-hour text, with minutes rounded down to a step, and crossfades a
 * time-of-day icon chosen from configured slots. Initialize starts a loop that polls WorldState
 * once a second for as long as the application is playing. An icon change uses two Image
 * components: the fade image fades in with the new sprite while the current image fades out, and
 * then the two references trade places.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI
{
    public class DayTimeBar : UIScreenView
    {
        [SerializeField]
        int _timeIncrements = 10;
        [SerializeField]
        Image _dayTimeIcon;
        [SerializeField]
        Image _dayTimeIconFade;
        [SerializeField]
        TextMeshProUGUI _hoursText;

        [SerializeField]
        float _fadeDuration = 2f;

        [SerializeField]
        List<DayTimeIconTimeSlot> _dayTimeIconTimeSlots = new List<DayTimeIconTimeSlot>();

        WorldState _worldState;

        bool _inTransition = false;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            _worldState = ServiceLocator.Active.Get<WorldState>();
            UpdateTime().Forget();
        }

        async UniTaskVoid UpdateTime()
        {
            while (Application.isPlaying)
            {
                GameTimestamp worldTime = _worldState.Timestamp;

                // Integer division truncates to the step; with 10, minute 47 shows as 40.
                int minutes = worldTime.Minute / _timeIncrements * _timeIncrements;
                int hours = worldTime.Hour;
                string timeOfDay = hours >= 12 ? "PM" : "AM";
                // Hours above 12 drop by 12, so hour 0 shows 00 AM and hour 12 shows 12 PM.
                hours = hours > 12 ? hours - 12 : hours;
                _hoursText.text = string.Format("{0:00}:{1:00} {2}", hours, minutes, timeOfDay);

                int totalMinutes = worldTime.TotalMinutes;
                int iconTimeSlot = 0;
                Sprite nextSprite = null;
                // Keeps the reached slot with the highest StartMinutes above zero; if no slot has
                // matched by the last entry, the last slot's icon is used. For slots at 360 and
                // 1080, 700 minutes picks 360, and 200 minutes picks 1080 as the fallback.
                for (int i = 0; i < _dayTimeIconTimeSlots.Count; i++)
                {
                    DayTimeIconTimeSlot slot = _dayTimeIconTimeSlots[i];
                    if ((nextSprite == null && i == _dayTimeIconTimeSlots.Count - 1)
                        || (totalMinutes >= slot.StartMinutes && iconTimeSlot < slot.StartMinutes))
                    {
                        nextSprite = slot.Icon;
                        iconTimeSlot = slot.StartMinutes;
                    }
                }

                // The first icon is set directly, without a fade.
                if (_dayTimeIcon.sprite == null)
                {
                    _dayTimeIcon.sprite = nextSprite;
                }
                else if (_dayTimeIcon.sprite != nextSprite && !_inTransition)
                {
                    // A change that arrives mid-fade is skipped; the next tick tries again once
                    // _inTransition has cleared.
                    FadeImage(nextSprite);
                }

                await UniTask.Delay(1000);
            }
        }

        void FadeImage(Sprite sprite)
        {
            // _inTransition stays set until the completion callback, so fades never overlap.
            _inTransition = true;
            _dayTimeIconFade.enabled = true;
            _dayTimeIconFade.sprite = sprite;
            LeanTween.alpha(_dayTimeIconFade.rectTransform, 1f, _fadeDuration);
            LeanTween.alpha(_dayTimeIcon.rectTransform, 0f, _fadeDuration).setOnComplete( () =>
            {
                // After the swap, the visible image is the former fade image, and the faded-out
                // one becomes the disabled target for the next fade.
                Image temp = _dayTimeIcon;
                _dayTimeIcon = _dayTimeIconFade;
                _dayTimeIconFade = temp;
                _inTransition = false;
                _dayTimeIconFade.enabled = false;
            });
        }

        [System.Serializable]
        struct DayTimeIconTimeSlot
        {
            /// <summary>
            /// Minute of the day at which this slot starts, compared against WorldState's
            /// TotalMinutes.
            /// </summary>
            [Range(0f, 1440f)]
            public int StartMinutes;
            public Sprite Icon;
        }
    }
}
