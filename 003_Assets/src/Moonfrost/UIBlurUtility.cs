/*
 * Animates the depth-of-field focal length on the day/night manager's volume profile to blur or
 * unblur the scene behind UI. SetBlur counts requests per instance, targets 30 while any request
 * is open and 1 otherwise, then starts a per-frame ramp. The cancellation source is static, so the
 * newest call from any instance stops the ramp already running. Without a day/night manager the
 * depth-of-field component stays null, and SetBlur only updates the count.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Moonfrost
{

    public class UIBlurUtility
    {
        private static CancellationTokenSource _blurCancellationToken;
        private DepthOfField _dofComponent;
        private float _blurPerSecond;
        private float _blurLastUpdateTime;
        private float _blurTargetValue;
        private bool _shouldDisable;
        private int _blurRequests;

        public UIBlurUtility()
        {
            _blurPerSecond = 200;
            _blurTargetValue = 30;
            DayNightManager dayNightManager = ServiceLocator.Active.Get<DayNightManager>();

            if (dayNightManager == null)
            {
                return;
            }
            var profile = dayNightManager.VolumeProfile;
            // Reuses the profile's depth-of-field override if present, otherwise adds one.
            if (!profile.TryGet(out _dofComponent))
            {
                _dofComponent = profile.Add<DepthOfField>(false);
            }
            
            _dofComponent.mode = new DepthOfFieldModeParameter(DepthOfFieldMode.Bokeh, true);
            _dofComponent.active = false;
            // The override state must be on for the focal length values written by the ramp to
            // take effect.
            _dofComponent.focalLength.overrideState = true;
        }

        ~UIBlurUtility() {
            if (_blurCancellationToken != null)
            {
                lock (_blurCancellationToken)
                {
                    _blurCancellationToken.Cancel();
                    _blurCancellationToken.Dispose();
                    _blurCancellationToken = null;
                }
            }
        }

        public void SetBlur(bool shouldBlur)
        {
            // The count never goes below zero. For example, true, true, false leaves 1, so the
            // target stays 30 and the effect stays on.
            _blurRequests = Mathf.Max(_blurRequests + (shouldBlur ? 1 : -1), 0);
            if (_dofComponent != null)
            {
                _blurLastUpdateTime = Time.time;
                _blurTargetValue = _blurRequests > 0 ? 30 : 1;
                _shouldDisable = _blurRequests <= 0;
                _dofComponent.active = true;
                if (_blurCancellationToken != null)
                {
                    _blurCancellationToken.Cancel();
                    _blurCancellationToken.Dispose();
                }
                _blurCancellationToken = new();
                DoBlur(_blurCancellationToken.Token).Forget();
            }
        }

        private async UniTaskVoid DoBlur(CancellationToken cancellationToken)
        {
            // Starts from the current focal length, so a new ramp continues from wherever a
            // cancelled one stopped.
            var currentValue = _dofComponent.focalLength.value;
            while (true)
            {
                _dofComponent.active = true;
                var timeDelta = Time.time - _blurLastUpdateTime;
                // Each step is elapsed seconds times 200: a 0.016 s frame moves the value 3.2, so
                // going from 1 to 30 takes about 0.15 s.
                var deltaOffset = timeDelta * _blurPerSecond;
                currentValue = Mathf.MoveTowards(currentValue, _blurTargetValue, deltaOffset);
                _dofComponent.focalLength.value = currentValue;
                _blurLastUpdateTime = Time.time;
                // Cancelling the token ends this loop at the yield and leaves the effect active
                // for the next ramp to handle.
                await UniTask.Yield(cancellationToken);
                if (Equals(currentValue, _blurTargetValue))
                {
                    if (_blurCancellationToken != null)
                    {
                        _blurCancellationToken.Dispose();
                        _blurCancellationToken = null;
                    }
                    if (_shouldDisable)
                    {
                        _dofComponent.active = false;
                    }
                    break;
                }
            }
        }
    }
}
