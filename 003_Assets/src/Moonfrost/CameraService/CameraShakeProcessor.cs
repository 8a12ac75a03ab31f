/*
 * Drives a camera shake and zoom from a list of queued shake requests. AddShake turns each timed
 * request into a deadline on a shared clock, sorts the list so the highest priority entry becomes
 * the current parameters, and starts one async per-frame loop if none is running. Each frame the
 * loop advances the clock, moves the object toward a random target, and eases the zoom through
 * OrthoCameraMatrix. When the current shake's deadline passes, it and any other expired timed
 * shakes are dropped. StopShakes ends the loop and restores the starting position and zoom.
 */
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.UI.Structures;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Moonfrost.CameraService
{
    /// <summary>
    /// This class handles the shaking of the camera.
    /// </summary>
    [RequireComponent(typeof(OrthoCameraMatrix))]
    public class CameraShakeProcessor : MonoBehaviour
    {
        /// <summary>
        /// The queue of shakes to process.
        /// </summary>
        private System.Collections.Generic.List<ShakeParams> _priorityQueue = new();

        /// <summary>
        /// Time spent shaking.
        /// </summary>
        private float _timeSpentShaking = 0f;

        /// <summary>
        /// the current speed in accordance with the shake parameters.
        ///
        /// Needed to accelerate and deccelerate shaking.
        /// </summary>
        private float _currentSpeed = 0f;

        /// <summary>
        /// Last position of the camera.
        /// </summary>
        private Vector3 _lastPosition;

        /// <summary>
        /// Next position of the camera.
        /// </summary>
        private Vector3 _nextPosition;

        /// <summary>
        /// Current shake parameters.
        /// </summary>
        private ShakeParams _currentParams;

        /// <summary>
        /// Is shaking right now?
        /// </summary>
        private bool _isShaking;

        /// <summary>
        /// Cancellation token for the current shake.
        ///
        /// needed to cancel the shake when the shakes are stopped.
        /// </summary>
        private System.Threading.CancellationTokenSource? _currentCancellationToken;

        /// <summary>
        /// camera matrix for the orthographic camera.
        /// </summary>
        private OrthoCameraMatrix _orthoCameraMatrix;

        /// <summary>
        /// Parent object to shake.
        /// </summary>
        private Transform _parent;

        /// <summary>
        /// Original offset of the parent object.
        /// </summary>
        private Vector3 _originalOffset;

        /// <summary>
        /// Captures the starting local position so StopShakes can restore it after any number of
        /// shakes.
        /// </summary>
        private void Awake()
        {
            _parent = gameObject.transform;
            _orthoCameraMatrix = gameObject.GetComponent<OrthoCameraMatrix>();
            _originalOffset = _parent.localPosition;
        }

        /// <summary>
        /// A time of 0 marks an endless shake; a positive time is a duration that becomes a
        /// deadline on the shared clock. For example, adding a 3 second shake when the clock is at
        /// 2 sets time to 5. Later higher-priority entries replace the current parameters while the
        /// loop is already running.
        /// </summary>
        public void AddShake(ShakeParams shakeParams)
        {
            if (shakeParams.time > 0)
            {
                shakeParams.time += _timeSpentShaking;
            }
            _priorityQueue.Add(shakeParams);
            PrioritizeQueue();
            ProcessQueue();
        }

        /// <summary>
        /// Setting _isShaking to false ends the loop, and cancelling the token stops it at its next
        /// frame check. The clock resets to 0, so later deadlines are counted from a fresh start.
        /// </summary>
        public void StopShakes()
        {
            _isShaking = false;
            _parent.localPosition = _originalOffset;
            SetLocalScale(Vector3.one);
            _currentCancellationToken?.Cancel();
            _priorityQueue.Clear();
            _timeSpentShaking = 0f;
            _currentParams = null;
        }

        /// <summary>
        /// After sorting, index 0 holds the highest priority. Callers only reach this with at least
        /// one entry in the list.
        /// </summary>
        private void PrioritizeQueue()
        {
            //sort based on priority_descending
            _priorityQueue.Sort((a, b) => b.priority.CompareTo(a.priority));
            //assign the first shake as the current params
            _currentParams = _priorityQueue[0];
        }

        private void ProcessQueue()
        {
            // A running loop reads _currentParams every frame, so a new shake needs no second
            // loop.
            if(_isShaking)
                return;
            
            if (_priorityQueue.Count > 0)
            {
                if(_currentCancellationToken != null)
                {
                    _currentCancellationToken.Cancel();
                    _currentCancellationToken = null;
                }
                _isShaking = true;
                _currentCancellationToken = new System.Threading.CancellationTokenSource();
                ProcessShake(_currentCancellationToken.Token).Forget();
            }
        }

        /// <summary>
        /// Index 0 is the current shake whose deadline just passed. Timed shakes that expired while
        /// a higher priority one played are also purged. Endless entries (time 0) are kept.
        /// </summary>
        private void OnShakeTimePassed()
        {
            _priorityQueue.Remove(_priorityQueue[0]);
            System.Collections.Generic.List<ShakeParams> removeQueue = new();
            foreach (var shake in _priorityQueue)
            {
                if (shake.time != 0 && shake.time < _timeSpentShaking)
                {
                    removeQueue.Add(shake);
                }
            }
            // Removal happens in a second pass because the list cannot change while the first loop
            // walks it.
            foreach (var shake in removeQueue)
            {
                _priorityQueue.Remove(shake);
            }
            if(_priorityQueue.Count == 0)
            {
                StopShakes();
                return;
            }
            PrioritizeQueue();
        }

        /// <summary>
        /// Position interpolation uses _currentSpeed times the time spent on this target, and
        /// Vector3.Lerp clamps that product to 1. With speed 4, the target is reached after 0.25
        /// seconds, and a new target is picked on the next frame.
        /// </summary>
        private async UniTaskVoid ProcessShake(System.Threading.CancellationToken cancellationToken)
        {
            float timeSpentOnTarget = 0;
            bool targetFound = false;
            while(_isShaking)
            {
                await UniTask.WaitForEndOfFrame(this, cancellationToken);
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                _timeSpentShaking += Time.deltaTime;

                if(!targetFound)
                {
                    NewTargetProcess();
                    targetFound = true;
                    timeSpentOnTarget = 0;
                }
                SpeedProcess();

                _parent.localPosition = Vector3.Lerp(_lastPosition, _nextPosition, _currentSpeed * timeSpentOnTarget);
                if(_currentParams!.zoomSpeed != 0)
                {
                    if(_currentParams.singleZoom)
                    {
                        // t1 ramps the zoom in over the first zoomSpeed seconds of the clock. t2
                        // ramps it back out over the last zoomSpeed seconds before the deadline.
                        // With zoomSpeed 0.5 and time 3, the zoom is half applied at 0.25 and
                        // again at 2.75.
                        float t1 = _timeSpentShaking / _currentParams.zoomSpeed;
                        float t2 = (_currentParams.time - _timeSpentShaking) / _currentParams.zoomSpeed;
                        t1 = Mathf.Clamp(t1, 0, 1);
                        //if time is close to end, decelerate instead
                        if(_currentParams.time != 0 && t2 <= 1)
                        {
                            SetLocalScale(Vector3.Lerp(Vector3.one, _currentParams.GetZoomVector(), t2));
                        }
                        else
                        {
                            SetLocalScale(Vector3.Lerp(Vector3.one, _currentParams.GetZoomVector(), t1));
                        }
                    }
                    else
                    {
                        // Without singleZoom, PingPong moves the blend factor back and forth
                        // between 0 and zoomSpeed, so the zoom keeps swinging.
                        SetLocalScale(Vector3.Lerp(Vector3.one, _currentParams.GetZoomVector(), Mathf.PingPong(_timeSpentShaking, _currentParams.zoomSpeed)));
                    }
                }
                timeSpentOnTarget += Time.deltaTime;
                if(_parent.localPosition == _nextPosition)
                {
                    targetFound = false;
                }
                if(_timeSpentShaking > _currentParams.time && _currentParams.time != 0)
                {
                    OnShakeTimePassed();
                }
            }
        }

        /// <summary>
        /// Only the x component reaches OrthoCameraMatrix, so the zoom is applied as one uniform
        /// factor.
        /// </summary>
        private void SetLocalScale(Vector3 scale)
        {
            _orthoCameraMatrix.OnShakeZoom(scale.x);
        }

        private void NewTargetProcess()
        {
            _lastPosition = _parent.localPosition;

            // In directional mode, the target lies along the normalised direction at a random
            // distance up to amplitude.x, measured from the origin.
            if (_currentParams.direction != Vector2.zero)
            {
                Vector3 direction = _currentParams.direction;
                direction.z = 0;
                direction = (direction.normalized * Random.Range(0, _currentParams.amplitude.x));
                _nextPosition = Vector3.zero + direction;
            }
            else
            {
                _nextPosition.x = Random.Range(0, _currentParams.amplitude.x);
                _nextPosition.y = Random.Range(0, _currentParams.amplitude.y);

                // Integer Random.Range returns -10 through 9. A roll of 0 gives sign 0, which
                // leaves that axis at zero for this target.
                _nextPosition.x *= Math.Sign(Random.Range(-10, 10));
                _nextPosition.y *= Math.Sign(Random.Range(-10, 10));       
            }

            _nextPosition.z = _lastPosition.z;
        }

        /// <summary>
        /// Acceleration is measured on the shared clock, not from this shake's own start. With
        /// speed 4 and acceleration 0.5, the speed is 2 at clock 0.25. Inside the last deceleration
        /// seconds, the speed falls linearly to 0. With deceleration 1 and time 5, the speed is
        /// back to 2 at clock 4.5.
        /// </summary>
        private void SpeedProcess()
        {
            float timeLeftOnTarget = (_currentParams.time - _timeSpentShaking);
            if (_currentParams.time == 0 || timeLeftOnTarget > _currentParams.deceleration)
            {
                _currentSpeed = Mathf.Lerp(0, _currentParams.speed, _timeSpentShaking / _currentParams.acceleration);
            }
            else
            {
                _currentSpeed = Mathf.Lerp(_currentParams.speed, 0, (_currentParams.deceleration - timeLeftOnTarget) / _currentParams.deceleration);
            }
        }
    

    }
}
