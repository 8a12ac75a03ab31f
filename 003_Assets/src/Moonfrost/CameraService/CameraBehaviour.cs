/*
 * Drives an orthographic follow camera. Each frame a coroutine places a helper sphere ahead of the
 * tracked transform. It then moves this object to the tracked point, passes that point through a
 * world-zone processor, snaps it to the pixel grid and runs an occlusion check. Callers must call
 * Initialize first, because Start reads its parameters. SetMapDependencies comes next, since it
 * needs the occlusion checker that Initialize builds. SetTarget must come after Start has created
 * the sphere and zone processor, and SetInputData must run before the loop reaches its idle-time
 * test.
 */
using System;
using System.Collections;
using Moonfrost.Character;
using Moonfrost.CustomDebug;
using Moonfrost.Input;
using Moonfrost.Services;
using Moonfrost.Tools.CameraBased;
using Moonfrost.UI.Structures;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Moonfrost.CameraService
{
    public class CameraBehaviour : MonoBehaviour
    {
        [SerializeField] private Camera              _camera;
        [SerializeField] private OrthoCameraMatrix   _cameraMatrix;
        [SerializeField] private CameraShakeProcessor _cameraShakeProcessor;
        [SerializeField] private GameObject          _debugPrefab;
        [SerializeField] private GameObject 		 _debugPrefab2;
		[SerializeField] private GameObject 		 _debugPrefab3;

        private CameraParameters _parameters;
        private WorldRect _worldRect;

        private CoroutineManager _coroutineManager;
        private CameraOcclusionChecker _occlusionChecker;

        private Transform _target;

        private Vector2 _worldUnitsInCamera = Vector2.zero;

        private float _sizePixel;

        private bool _followEnabled;
        private bool _pauseFollow;

        /// <summary>
        /// Receives the sub-pixel remainder from the last Snapper.SnapToPixel call; both
        /// ResetToTarget and the follow loop overwrite it.
        /// </summary>
        private Vector3 _offsetSnap = Vector3.zero;

        private Vector2 _renderTextureCenter;

        /// <summary>
        /// Shifts the tracked point by characterOffset on both x and z, not on height; with
        /// characterOffset 1, a target at (10,0,4) is tracked at (11,0,5).
        /// </summary>
        private Vector3 _targetPositionDiff => new(_parameters.characterOffset, 0, _parameters.characterOffset);

        /// <summary>
        /// Helper object created in Start from _debugPrefab; the follow loop moves it to the
        /// look-ahead point, and the loop idles while it is null.
        /// </summary>
        private GameObject _cameraSphere;
        private Vector2 _preparedDeadZone;

        private Vector2 _preparedDeadZoneWZoom => _preparedDeadZone;
        
        private DataStructures.CameraWorldZone _cameraWorldZoneProcessor;

        public Ray CursorRay => GetRayFromMousePos();
        public CameraOcclusionChecker OcclusionChecker => _occlusionChecker;

        /// <summary>
        /// Kept so SetTarget can stop the previous loop before starting a new one, which keeps a
        /// single loop moving the camera.
        /// </summary>
        private Coroutine _followCoroutine;



        public void Initialize(CameraParameters parameters)
        {
            _parameters = parameters;
            // Stores half the configured width and height, so the dead-zone test compares against
            // a half-extent; a 200x100 zone becomes (100,50).
            _preparedDeadZone = new Vector2(_parameters.playerDeadZone.x / 2, _parameters.playerDeadZone.y / 2);

            // The service and the occlusion checker are created only once, so a second Initialize
            // call updates the parameters but keeps the checker built with the first occlusion
            // settings.
            if (_coroutineManager == null)
            {
                _coroutineManager = ServiceLocator.Active.Get<CoroutineManager>();
            }

            if (_occlusionChecker == null)
            {
                _occlusionChecker = new CameraOcclusionChecker(this, _parameters.occlusionParameters);
            }
        }

        public void SetTarget(Transform target)
        {
            _target = target;
            _followEnabled = true;

            // Pixel size is recomputed from the current orthographic size before the zone
            // processor is set up with the camera, sphere and world rect.
            SetSnapPixelSize();
            _cameraWorldZoneProcessor.Init(_camera, _cameraSphere.transform, _worldRect);
            _cameraWorldZoneProcessor.SetZoom(_cameraMatrix.GetZoom());
            
            InputManager input = ServiceLocator.Active.Get<InputManager>();

            if (_followCoroutine != null)
            {
                _coroutineManager.StopCoroutine(_followCoroutine);
            }
            // The loop runs on the shared CoroutineManager rather than on this component, so its
            // lifetime is not tied to this object; that is why the loop re-checks the game object
            // on every pass.
            _followCoroutine = _coroutineManager.StartCoroutine(FollowSphere());
        }

        public void SetSnapPixelSize()
        {
            _worldUnitsInCamera.y = _camera.orthographicSize * 2;
            _worldUnitsInCamera.x = _worldUnitsInCamera.y * Screen.width / Screen.height;
            // World units per target pixel: the horizontal world span divided by the target height
            // scaled to the screen aspect, which reduces to world height over target height. With
            // orthographic size 5 on a 1920x1080 screen and a target height of 180, the span is
            // 17.78 by 10 units and a pixel is 17.78/320, about 0.056 units.
            _sizePixel = (_worldUnitsInCamera.x / (CameraSystem.TARGET_RESOLUTION_HEIGHT*Screen.width/Screen.height));
            Snapper.SetupSnapper(_sizePixel);
        }

        private void PlayerInputMap_OnMoveAction(Vector2 obj)
        {
            _tempMovementInput = obj;
        }

        private Vector2 _tempMovementInput;
        private IInputDataMediatorInfo _inputDataInfo;

        public void SetInputData(IInputDataMediatorInfo info)
        {
            _inputDataInfo = info;

            // Every toggle of the use command goes to UnPauseFollow, which can pause or resume the
            // follow loop.
            info.OnUseCommandToggleAction += UnPauseFollow;
        }

        public void SetMapDependencies(Map map)
        {
            // The follow loop's bounds test and the debug border markers read this rect, so this
            // call must come before SetTarget.
            _worldRect = map.WorldRect;
            _occlusionChecker.SetMapDependency(map);
        }

        public void ResetToTarget()
        {
            // Jumps straight to the tracked point and snaps it to the pixel grid, without the
            // look-ahead offset or the zone processor.
            transform.position = Snapper.SnapToPixel(_target.position + _targetPositionDiff, out _offsetSnap);
		}

        public Vector3 GetWorldPosition(Vector2 screenPosition) 
        { 
            Ray ray = _camera.ScreenPointToRay(screenPosition); 
            RaycastHit hit = new();
            // The raycast result is ignored; on a miss hit keeps its default, so the method
            // returns the world origin.
            Physics.Raycast(ray, out hit);
            return hit.point; 
        }

        public Ray GetWorldPosToCameraRay(Vector3 worldPos)
        {
            // Projects the world point to screen space and back, giving a ray from the camera
            // through that point; CameraInputTargeting uses this ray for its world-position target
            // queries.
            Vector3 screenPos = _camera.WorldToScreenPoint(worldPos);
            return _camera.ScreenPointToRay(screenPos);
        }

        public Transform GetTarget() => _target;
        public Vector3 GetCameraPosition() => _camera.transform.position;

        public void OnChangeZoom(float zoomChange)
        {
            _cameraMatrix.OnZoomChange(zoomChange);
            _cameraWorldZoneProcessor.SetZoom(_cameraMatrix.GetZoom());
        }

        public float GetZoom()
        {
            return _cameraMatrix.GetZoom();
        }

        public void AddShake(ShakeParams shakeParams)
        {
            _cameraShakeProcessor.AddShake(shakeParams);
        }

        public void SetCameraOcclusionEnabled(bool status)
        {
            _occlusionChecker.SetBuildingOcclusionEnabled(status);
        }

        private void UnPauseFollow(bool status)
        {
            // When pauseFollowOnUse is off the toggle is ignored; when it is on, true pauses the
            // follow loop and false resumes it.
            if (_parameters.pauseFollowOnUse)
            {
              _pauseFollow = status;
            }
        }

        private IEnumerator FollowSphere()
        {

            Vector3 targetPosition   = Vector3.zero;
            Vector3 offsetPoint   = Vector3.zero;
            Vector3 cameraVelocity   = Vector3.zero;
            Vector3 lastTargetPos    = Vector3.zero;
            
            bool move      = false;
            float lastSpeed = 0;
            float speed     = 0;

            float movingTime = 0f;
            float stopTime = 0f;

            Vector3 currentCameraPosition = this.transform.position;

            while (_followEnabled)
            {
                // Waits a frame without updating while this object is inactive or destroyed, or
                // while the sphere or target is missing; the loop keeps running and resumes once
                // they return.
                if (this.gameObject == null || !this.gameObject.activeInHierarchy || _cameraSphere == null || _target == null)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }
                if (_pauseFollow)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }
                if (_parameters.debug)
                {
                    DEBUG_SetGOSToBounds();
                }
                
                      targetPosition = _target.position + _targetPositionDiff;
                Vector3 forwardOffset = _target.forward * _parameters.offsetDistance;
                // The look-ahead offset is turned 45 degrees about up, its x is scaled by
                // verticalModifier, and then it is turned back, which scales it along one world
                // diagonal. With forward (0,0,1), offsetDistance 2 and verticalModifier 0.5, the
                // offset (0,0,2) becomes (1.414,0,1.414), then (0.707,0,1.414), then (-0.5,0,1.5).
                Vector3 offsetPoint2  = Quaternion.AngleAxis(45,   Vector3.up) * forwardOffset;
                        offsetPoint2.x *= _parameters.verticalModifier;
                        offsetPoint2   = Quaternion.AngleAxis(-45, Vector3.up) * offsetPoint2;
                               offsetPoint   = targetPosition + offsetPoint2;
                _cameraSphere.transform.position = offsetPoint; 
                // Seeds lastTargetPos on the first pass; a target sitting exactly at the origin
                // re-seeds it on every pass.
                if (lastTargetPos.magnitude == 0) { lastTargetPos = _target.position; }

                // The sphere is placed before the end-of-frame wait and the camera moves after it,
                // so each pass spans one frame.
                yield return new WaitForEndOfFrame();

                {
                    // Once set, move stays true and is cleared only while IdleTime is positive;
                    // leaving the world rect turns it back on even then.
                    if (!IsInDeadZone(offsetPoint))
                    {
                        move = true;
                    }
            
                    if (_inputDataInfo.IdleTime > 0)
                    {
                        move = false;
                    }

                    // The rect's y axis is compared with world z, because the map rect lies on the
                    // ground plane.
                    if (!_worldRect.IsXInside(offsetPoint.x) || !_worldRect.IsYInside(offsetPoint.z))
                    {
                        move = true;
                    }

                    if (move)
                    {
                        movingTime += Time.deltaTime;
                        stopTime = 0f;

                        // Ramps linearly: with accelerationTime 0.5, after 0.25 s of movement
                        // speed is half of maxSpeed; Lerp clamps, so speed holds at maxSpeed once
                        // movingTime passes accelerationTime.
                        speed = Mathf.Lerp(0, _parameters.maxSpeed, (movingTime / _parameters.accelerationTime));
                    }
                    else
                    {
                        if (speed > 0)
                        {
                            if (stopTime == 0)
                            {
                                // The speed at the moment of stopping is captured once, so the
                                // deceleration lerps from a fixed start value.
                                lastSpeed = speed;
                            }

                            stopTime += Time.deltaTime;
                            movingTime = 0f;

                            speed = Mathf.Lerp(lastSpeed, 0f, stopTime / _parameters.decelerationTime);
                        }
                    }

                    Vector3 cameraToTarget = _cameraSphere.transform.position - transform.position;
                    if(cameraToTarget.magnitude > 1f)
                        cameraToTarget.Normalize();

                    cameraVelocity = cameraToTarget * speed;

                    if (move)
                    {
                        Vector3 targetDisplacement = _target.position - lastTargetPos;

                        cameraVelocity += targetDisplacement / Time.deltaTime;
                    }

                    if (cameraVelocity.magnitude < .1f)
                    {
                        cameraVelocity = Vector3.zero;
                    }

                    // Overcome the camera lag
                    if (Vector3.Distance(_target.position, transform.position) > _parameters.tooFarDistance)
                    {
                        cameraVelocity += (_target.position - transform.position);
                    }

                    // The camera position starts from the tracked point, not from the look-ahead
                    // point; the zone processor adjusts it before it is snapped to the pixel grid.
                    currentCameraPosition = targetPosition;

					currentCameraPosition = _cameraWorldZoneProcessor.ProcessAndSnap(currentCameraPosition);

					transform.position = Snapper.SnapToPixel(currentCameraPosition, out _offsetSnap);

                    // Stored after use so the next pass measures only this frame's target
                    // displacement.
                    lastTargetPos = _target.position;
                    // The occlusion check runs after the camera has moved, so it sees this frame's
                    // camera position.
                    _occlusionChecker.OcclusionCheck();
                }
            }
        }

        private bool IsInDeadZone(Vector3 worldPosition)
        {
            Vector3 screenPosition = _camera.WorldToScreenPoint(worldPosition);

            Vector2 centredPosition;

            centredPosition.x = screenPosition.x;
            centredPosition.y = screenPosition.y;

            var xDeadZoneCheck = Math.Abs(centredPosition.x) <= _preparedDeadZoneWZoom.x;
            var yDeadZoneCheck = Math.Abs(centredPosition.y) <= _preparedDeadZoneWZoom.y;
            return xDeadZoneCheck && yDeadZoneCheck;

        }

        private Ray GetRayFromMousePos()
        {
            // Reads the pointer from the Input System's current mouse on every call, so CursorRay
            // can change each time it is read.
            Vector3 mousePos = (Vector3)Mouse.current.position.ReadValue();

            return _camera.ScreenPointToRay(mousePos);
        }

        private Vector3 GetWorldPointFromScreenPoint(Vector2 screenPoint)
        {
            RaycastHit hit;
            Ray ray = _camera.ScreenPointToRay(screenPoint);
            Physics.Raycast(ray, out hit);

            return hit.point;
        }

        private void Start()
        {
            // The follow sphere is an instance of the debug prefab, turned 45 degrees about up.
            _cameraSphere = Instantiate(_debugPrefab);
            _cameraSphere.name = "CAMERA_Sphere";
			_cameraSphere.transform.localEulerAngles = new Vector3(0,45,0); 

            _cameraWorldZoneProcessor = new();

            // Start reads _parameters, so Initialize must have run before this point.
            if (_parameters.debug) // DEBUG STUFF
			{
                InitializeDEBUG();
            }
            else
            {
                // Outside debug mode the mesh filter is removed, so the sphere draws nothing while
                // its transform still tracks the look-ahead point.
                Destroy(_cameraSphere.GetComponent<MeshFilter>());
            }
        }

        private void OnValidate()
        {
            if (transform.childCount == 0)
            {
                Debug.LogError("Childs not Found!"); 
                return;
            }
            
            // Editor validation takes the camera from the first child and overwrites any camera
            // assigned in the inspector.
            _camera = transform.GetChild(0).GetComponent<Camera>();
            if (_camera == null)
            {
                Debug.LogError("Camera Component not found on 0 child!");
                return;
            }
        }

        #region DEBUG THINGS
        private GameObject _limitGO1;
        private GameObject _limitGO2;
        private GameObject _limitGO3;
        private GameObject _limitGO4;

        private GameObject _limitGO1_BORDERS;
        private GameObject _limitGO2_BORDERS;
        private GameObject _limitGO3_BORDERS;
        private GameObject _limitGO4_BORDERS;

        private Vector2 _tempPos1;
        private Vector2 _tempPos2;
        private Vector2 _tempPos3;
        private Vector2 _tempPos4;

        private void InitializeDEBUG()
        {
            // Each marker quad is as long as the full dead-zone side it stands for, turned in 90
            // degree steps starting at 45.
            _limitGO1 = QuadCreator.GetQuad(_parameters.playerDeadZone.x, .1f, 45);
            _limitGO4 = QuadCreator.GetQuad(_parameters.playerDeadZone.y, .1f, 135);
            _limitGO2 = QuadCreator.GetQuad(_parameters.playerDeadZone.x, .1f, 225);
            _limitGO3 = QuadCreator.GetQuad(_parameters.playerDeadZone.y, .1f, -45);

            _limitGO1_BORDERS = QuadCreator.GetQuad(1000, .1f, 0);
            _limitGO2_BORDERS = QuadCreator.GetQuad(1000, .1f, 90);
            _limitGO3_BORDERS = QuadCreator.GetQuad(1000, .1f, -90);
            _limitGO4_BORDERS = QuadCreator.GetQuad(1000, .1f, 180);

            _limitGO1.name = "DEBUG_limitGO1";
            _limitGO2.name = "DEBUG_limitGO2";
            _limitGO3.name = "DEBUG_limitGO3";
            _limitGO4.name = "DEBUG_limitGO4";

            // All four border quads share the sphere's material.
            _limitGO1_BORDERS.gameObject.GetComponent<Renderer>().material =
            _limitGO2_BORDERS.gameObject.GetComponent<Renderer>().material =
            _limitGO3_BORDERS.gameObject.GetComponent<Renderer>().material =
            _limitGO4_BORDERS.gameObject.GetComponent<Renderer>().material = _cameraSphere.GetComponent<Renderer>().material;
        }
        
        private void DEBUG_SetGOSToBounds()
        {
            if (_parameters.debug == false) return;
            // Corners are the center plus or minus the half dead zone in screen space; each one is
            // then projected onto the ground by a raycast.
            _tempPos1.x = _renderTextureCenter.x - _preparedDeadZoneWZoom.x;
            _tempPos1.y = _renderTextureCenter.y + _preparedDeadZoneWZoom.y;
            _tempPos2.x = _renderTextureCenter.x + _preparedDeadZoneWZoom.x;
            _tempPos2.y = _renderTextureCenter.y - _preparedDeadZoneWZoom.y;
            _tempPos3.x = _renderTextureCenter.x - _preparedDeadZoneWZoom.x;
            _tempPos3.y = _renderTextureCenter.y - _preparedDeadZoneWZoom.y;
            _tempPos4.x = _renderTextureCenter.x + _preparedDeadZoneWZoom.x;
            _tempPos4.y = _renderTextureCenter.y + _preparedDeadZoneWZoom.y;

            _limitGO1.transform.position = GetWorldPointFromScreenPoint(_tempPos1);
            _limitGO2.transform.position = GetWorldPointFromScreenPoint(_tempPos2);
            _limitGO3.transform.position = GetWorldPointFromScreenPoint(_tempPos3);
            _limitGO4.transform.position = GetWorldPointFromScreenPoint(_tempPos4);

			// Two border quads sit at each corner of the world rect, each with a different
			// rotation.
			_limitGO1_BORDERS.transform.position = new Vector3( _worldRect.topLeft.x,     0, _worldRect.topLeft.y);
			_limitGO2_BORDERS.transform.position = new Vector3( _worldRect.topLeft.x,     0, _worldRect.topLeft.y);
			_limitGO3_BORDERS.transform.position = new Vector3( _worldRect.bottomRight.x, 0, _worldRect.bottomRight.y);
			_limitGO4_BORDERS.transform.position = new Vector3( _worldRect.bottomRight.x, 0, _worldRect.bottomRight.y);
        }

        #endregion

    }
}
