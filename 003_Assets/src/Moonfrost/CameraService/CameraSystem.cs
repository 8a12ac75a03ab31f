/*
 * Game service that creates and owns the scene camera. Initialize starts an asynchronous setup: it
 * loads the physics layer config, gets the map loader and input manager from the service locator,
 * instantiates the camera prefab with its parameters, builds input targeting and subscribes to
 * zoom input, then reports success. After a map loads, it is passed to the camera behaviour. Most
 * public members forward to CameraBehaviour, so they rely on setup having finished;
 * WorldPositionFromScreen returns Vector3.zero before the camera exists.
 */
using Cysharp.Threading.Tasks;
using CALVAREN;
using Moonfrost.Character;
using Moonfrost.Configurations;
using Moonfrost.Data;
using Moonfrost.Data.DataLoading;
using Moonfrost.Data.FormatLoaders;
using Moonfrost.Data.ResourceLoading;
using Moonfrost.Input;
using Moonfrost.SaveSystem;
using Moonfrost.Services;
using Moonfrost.UI;
using Moonfrost.UI.Structures;
using Moonfrost.WorldMap;
using System;
using UnityEngine;
using UnityEngine.Experimental.Rendering;

namespace Moonfrost.CameraService
{
    public class CameraSystem : IGameService
    {
        /// <summary>
        /// Fixed height of the render texture, whose width follows the screen's aspect ratio.
        /// </summary>
        public const int TARGET_RESOLUTION_HEIGHT = 720;
        /// <summary>
        /// Addressable keys for the camera prefab, the render-texture canvas prefab and the camera
        /// parameters asset.
        /// </summary>
        public const string CAMERA_DIR = "Moonfrost/Camera/CameraBehaviour";

        private const string RT_CANVAS_DIR = "Moonfrost/Camera/CanvasRT";
        private const string DATA_DIR = "Moonfrost/Camera/CameraParametersData";
        private RenderTexture _renderTexture;
        private MapLoader _mapLoader;
        private InputManager _inputManager;
        private GameObject _cameraGameObject;
        private GameObject _canvasRT;
        private CameraBehaviour _cameraBehaviour;
        private PhysicsMaskLayers _physicsMaskLayers;
        private CameraInputTargeting _targeting;

        private AddressablesResourceLoader<string, GameObject> _adressablesResourceLoader;
        private SimpleDataLoader<GameObject, string, GameObject> _gameObjectLoader;
        private CameraParameters _cameraParameters;

        public string Name => "CameraSystem";

        public event Action OnRenderTexture;

        public CameraInputTargeting Targeting => _targeting;
        public CameraBehaviour CameraBehaviour => _cameraBehaviour;
        public CameraParameters CameraParameters => _cameraParameters;


        public void Initialize(Action<bool> callback)
        {
            InitializeAsync(callback).Forget();
        }

        public void AddCharacterInputMediator(IInputDataMediatorInfo characterInputMediator)
        {
            _cameraBehaviour.SetInputData(characterInputMediator);
        }

        /// <summary>
        /// Only the physics config is awaited; the camera prefab and parameters are fetched with
        /// synchronous Get calls. The callback is invoked with true once all subscriptions are in
        /// place.
        /// </summary>
        private async UniTaskVoid InitializeAsync(Action<bool> callback)
        {

            _adressablesResourceLoader = new AddressablesResourceLoader<string, GameObject>();
            _physicsMaskLayers = await new SimpleConfigSODataLoader<PhysicsMaskLayers>().GetAsync("Moonfrost/Physics/PhysicalLayerConfig");
            _mapLoader = ServiceLocator.Active.Get<MapLoader>();
            _inputManager = ServiceLocator.Active.Get<InputManager>();
            _mapLoader.OnMapLoaded += _mapLoader_OnMapLoaded;
            _gameObjectLoader = new SimpleDataLoader<GameObject, string, GameObject>(new GameObjectFormatLoader<GameObject>(), _adressablesResourceLoader);
            CreateAndSetCamera();
            _targeting = new CameraInputTargeting(_cameraBehaviour, _physicsMaskLayers);
            _inputManager.PlayerInputMap.OnChangeZoom += _inputManager_OnChangeZoom;
            _inputManager.BuildModeInputMap.OnChangeZoom += _inputManager_OnChangeZoom;
            callback?.Invoke(true);
        }

        /// <summary>
        /// Waits one frame after instantiating the canvas before looking up its RenderTextureSetter
        /// child and passing it this system.
        /// </summary>
        private async UniTask CreateRenderTextureCanvas()
        {
            var prefab = _gameObjectLoader.Get(RT_CANVAS_DIR);
            _canvasRT = GameObject.Instantiate(prefab);
            await UniTask.Yield();
            _canvasRT.GetComponentInChildren<RenderTextureSetter>().InjectCameraSystem(this);
        }

        /// <summary>
        /// Input gives a step count that is scaled by the configured zoom size. For example, a step
        /// of -1 with zoomSize 2 asks the camera for a zoom change of -2.
        /// </summary>
        private void _inputManager_OnChangeZoom(int obj)
        {
            _cameraBehaviour.OnChangeZoom(obj * _cameraParameters.zoomSize);
        }

        private void _mapLoader_OnMapLoaded(Map map)
        {
            _cameraBehaviour.SetMapDependencies(map);
        }


        public void AddShake(ShakeParams shakeParams)
        {
            _cameraBehaviour.AddShake(shakeParams);
        }

        /// <summary>
        /// Resetting right after setting the target moves the camera to the new target at once.
        /// </summary>
        public void SetCameraTarget(GameObject target)
        {
            _cameraBehaviour.SetTarget(target.transform);
            _cameraBehaviour.ResetToTarget();
        }
        public Transform GetCameraTarget()
        {
            return _cameraBehaviour.GetTarget();
        }


        /// <summary>
        /// Uses the saved player position when a profile is loaded and the current map's spawn
        /// point otherwise, and moves the camera object there directly.
        /// </summary>
        public void SetCameraStartPosition()
        {
            SaveManager saveManager = ServiceLocator.Active.Get<SaveManager>();
            Vector3 startPosition;

            if (saveManager.IsPlayerProfileLoaded)
            {
                startPosition = saveManager.PlayerPosition;
            }
            else
            {
                startPosition = _mapLoader.MapToUse.MapObjectHosts.SpawnPoint.position;
            }

            _cameraGameObject.transform.position = startPosition;
        }

        /// <summary>
        /// Passed to the camera behaviour, which holds the building occlusion switch.
        /// </summary>
        public void SetBuildingOcclusionEnabled(bool status)
        {
            _cameraBehaviour.SetCameraOcclusionEnabled(status);
        }

        public Vector3 WorldPositionFromScreen(Vector2 screenPosition)
        {
            if (_cameraBehaviour == null)
            {
                return Vector3.zero;
            }
            else
            {
                return _cameraBehaviour.GetWorldPosition(screenPosition);
            }
        }

        public Transform GetCameraTransform()
        {
            return _cameraBehaviour.transform;
        }

        public float GetZoom()
        {
            return _cameraBehaviour.GetZoom();
        }

        /// <summary>
        /// Width keeps the screen aspect at the fixed height with integer division. For example,
        /// 1920x1080 gives 720*1920/1080 = 1280, and 2560x1080 gives 1706 after truncation. Point
        /// filtering and random write are set before OnRenderTexture tells listeners the texture
        /// exists.
        /// </summary>
        private void CreateRenderTexture()
        {
            int targetWidth = (TARGET_RESOLUTION_HEIGHT * Screen.width) / Screen.height;

            var renderTextureDescriptor = new RenderTextureDescriptor(targetWidth, TARGET_RESOLUTION_HEIGHT, GraphicsFormat.R16G16B16A16_UNorm, GraphicsFormat.D16_UNorm);

            _renderTexture = new RenderTexture(renderTextureDescriptor);
            _renderTexture.filterMode = FilterMode.Point;
            _renderTexture.enableRandomWrite = true;
            OnRenderTexture?.Invoke();
        }

        private void CreateAndSetCamera()
        {
            var cameraPrefab = _gameObjectLoader.Get(CAMERA_DIR);
            _cameraGameObject = GameObject.Instantiate(cameraPrefab);
            _cameraGameObject.name = Name;
            _cameraBehaviour = _cameraGameObject.GetComponent<CameraBehaviour>();
            _cameraParameters = new SimpleConfigSODataLoader<CameraParameters>().Get(DATA_DIR);
            _cameraBehaviour.Initialize(_cameraParameters);
        }

        /// <summary>
        /// Reports success at once without rebuilding anything.
        /// </summary>
        public void ReInitialize(Action<bool> callback)
        {
            callback?.Invoke(true);
        }
        public void Destroy()
        {

        }
    }
}
