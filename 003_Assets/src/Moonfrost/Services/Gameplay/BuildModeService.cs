/*
 * Runs a build mode session. Initialisation loads the build config, spawns the grid plane, and
 * creates the height controls and camera panning; after that, EnterBuildMode and ExitBuildMode
 * switch the game into and out of build mode. Entering builds the selector tools, overrides the
 * player's equipment, despawns wildlife, hands camera occlusion to the height controls and
 * subscribes to mouse clicks. Exiting reverses these steps and publishes how long the session
 * lasted. The isInBuildMode setter is the single point that toggles the character, camera target
 * and grid plane and raises OnBuildModeStateChanged. Placement mode is a nested state that is
 * accepted only while build mode is on.
 */
using Cysharp.Threading.Tasks;
using CALVAREN.WorldMap.Grid;
using Moonfrost.AudioSystem;
using Moonfrost.CameraService;
using Moonfrost.Character;
using Moonfrost.Configurations;
using Moonfrost.Data.DataLoading;
using Moonfrost.Input;
using Moonfrost.PlayerData;
using Moonfrost.UI;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Editing;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Services.Gameplay
{
	public class BuildModeService : IGameService
	{
		const string kBuildConfigAddress = "Moonfrost/Config/BuildConfig";

		#region Member Variables

		bool _isInBuildMode = false;
		/// <summary>
		/// The setter calls OnBuildModeChanged only when the value actually changes, so repeated
		/// sets do nothing.
		/// </summary>
		public bool isInBuildMode
		{
			get => _isInBuildMode;
			private set
			{
				if (_isInBuildMode == value)
					return;

				_isInBuildMode = value;
				OnBuildModeChanged();
			}
		}

		UIScreenLoader _buildModeMainHostScreen;
		UIScreenLoader _buildModePlacementHostScreen;
		GridPlaneComponent _gridPlane;

		public BuildModePlaceDecorationSelector AreaSelectorGo { get; private set; }
		public BuildModeStaticItemSelector ItemSelectorGo { get; private set; }

		InputManager _inputManager;
		BuildModeConfig _buildConfig;
		MapEditorSelectorOptions _selectorOptions;
		BuildModeSessionTracker _sessionTracker;
		PlayerEquipmentService _playerEquipmentService;
		BuildModeHeightControls _heightControls;
		CameraPointerPanning _cameraPointerPanning;
		PhysicsMaskLayers _physicsMaskLayer;

		public GameplayPlaceItemTool PlaceItemTool { get; private set; }
		public CALVAREN.PlayerData.Inventory Inventory { get; private set; }

        #endregion

        #region Public Properties

		public BuildModeHeightControls HeightControls => _heightControls;
		public BuildModeConfig BuildConfig => _buildConfig;
		public MapEditorSelectorOptions SelectorOptions => _selectorOptions;
		public BuildModeSessionTracker SessionTracker => _sessionTracker;

        #endregion

        /// <summary>
        /// Initializes everything the build mode needs to run by itself without an
        /// external screen can call.
        /// </summary>
        async UniTask InitTask(Action<bool> callback)
		{
			// The field already starts false, so this set hits the early return and raises no
			// change event.
			isInBuildMode = false;

			_inputManager = ServiceLocator.Active.Get<InputManager>();
			_inputManager.SubscribeToBuildModeService(this);
			
			// Load config
			var physicsConfigService = ServiceLocator.Active.Get<PhysicsConfigService>();
			_physicsMaskLayer = physicsConfigService.MaskLayers;
			
			// Dependencies
			Inventory = ServiceLocator.Active.Get<PlayerProfile>().BuildInventory;
			_playerEquipmentService = ServiceLocator.Active.Get<PlayerEquipmentService>();
			
			var configLoader = new SimpleConfigSODataLoader<BuildModeConfig>();
			// The config must be loaded before InitGridPlane, which instantiates the grid plane
			// prefab it references.
			_buildConfig = await configLoader.GetAsync(kBuildConfigAddress);
			_sessionTracker = new BuildModeSessionTracker();

			await InitGridPlane();
			_selectorOptions = new MapEditorSelectorOptions();
			// The height controls take the grid plane at construction, so the plane must exist
			// first. Their map-dependent Init waits until SetupTools.
			_heightControls = new BuildModeHeightControls(_gridPlane, _selectorOptions);
			
			var inputSystem = ServiceLocator.Active.Get<CharacterInputSystem>();
			
			_cameraPointerPanning = new CameraPointerPanning();
			_cameraPointerPanning.Initialise(_inputManager, inputSystem.InputData, inputSystem.InputInfo);
			
			// Success is reported only after every await completes; if a step throws, the callback
			// is never reached.
			callback?.Invoke(true);
		}

        public void Initialize(Action<bool> callback)
        {
	        // Returns at once, while the async setup continues and signals its end through the
	        // callback.
	        InitTask(callback).Forget();
        }

        void IGameService.Destroy()
        {
            
		}
		
        public void EnterBuildMode(UIScreenLoader buildModeHost)
        {
	        // Entering again while already in build mode is refused and logged.
	        if (!CanAccessBuildMode())
	        {
		        Debug.LogError("Attempted to enter build mode in a state that doesn't allow it, see if UI reflects its state properly");
		        return;
	        }
	        // SetupTools runs first because it initialises the height controls that
	        // SetOcclusionPosition below uses.
	        SetupTools();
	        SetupCharacter();

			_buildModeMainHostScreen = buildModeHost;
			
            ServiceLocator.Active.Get<Creatures.WildlifeService>().CacheAllAndDespawn();
			
			// Take over CameraService - map occlusion no longer used in build mode
			var cameraSystem = ServiceLocator.Active.Get<CameraSystem>();
			// Normal map occlusion is turned off, and the height controls' occlusion is aimed at
			// the current camera target instead.
			cameraSystem.SetBuildingOcclusionEnabled(false);
			var cameraTarget = cameraSystem.GetCameraTarget();
			SetOcclusionPosition(cameraTarget.position);
			
			var audioManager = ServiceLocator.Active.Get<AudioManager>();
            audioManager.PlaySFX(_buildConfig.BuildModeAudioConfig.BuildModeActivatedSFX);
            audioManager.Background.EnterBuildMode();
            _cameraPointerPanning.Enable();

            // Setting the flag here runs OnBuildModeChanged, which disables the character and
            // shows the grid plane.
            isInBuildMode = true;

			var eventBus = ServiceLocator.Active.Get<EventBus>();
			eventBus.Publish<GameEvent.BuildModeOpened>(new GameEvent.BuildModeOpened());
			// Start time that ExitBuildMode uses to compute the session length.
			_lastOpenedAt = DateTime.Now;

			
			if(_inputManager != null)
			{
                // Removing before adding keeps a single OnMousePress subscription even if one is
                // already attached.
                _inputManager.BuildModeInputMap.OnMouseClickAction -= OnMousePress;
				_inputManager.BuildModeInputMap.OnMouseClickAction += OnMousePress;
			}

		}

        #region Camera

		public event Action<bool> OnBuildModeStateChanged = delegate { };

        #endregion

        public void ExitBuildMode()
        {
			if(_buildModeMainHostScreen != null)
			{
				_buildModeMainHostScreen.ScreenView.Close();
                _buildModeMainHostScreen = null;

            }

			ResetCharacter();

			// AreaSelectorGo is cleared so that the next EnterBuildMode passes the SetupTools
			// check and initialises the height controls again.
			GameObject.Destroy(AreaSelectorGo.gameObject);
			GameObject.Destroy(ItemSelectorGo.gameObject);
			AreaSelectorGo = null;
			PlaceItemTool?.Disable(_inputManager);
			_heightControls.CleanUp();

			// Bring back enemy spawns
			ServiceLocator.Active.Get<Creatures.WildlifeService>().RestoreFromCache();
			
			// Go back to map occlusion
			ServiceLocator.Active.Get<CameraSystem>().SetBuildingOcclusionEnabled(true);
			
			var audioManager = ServiceLocator.Active.Get<AudioManager>();
			audioManager.PlaySFX(_buildConfig.BuildModeAudioConfig.BuildModeDeactivatedSFX);
			audioManager.Background.ExitBuildMode();
			
			// Placements recorded during the session are forgotten once build mode closes.
			_sessionTracker.Clear();
			Debug.Log("DISABLE PANNING");
			_cameraPointerPanning.Disable();
            isInBuildMode = false;
			
			// Elapsed time since entry; a session entered 150 seconds earlier publishes 150 in
			// BuildModeClosed.
			var secondsInBuild = DateTime.Now - _lastOpenedAt;
			var eventBus = ServiceLocator.Active.Get<EventBus>();
			eventBus.Publish<GameEvent.BuildModeClosed>(new GameEvent.BuildModeClosed(secondsInBuild.TotalSeconds));
			
			if(_inputManager != null)
			{
				_inputManager.BuildModeInputMap.OnMouseClickAction -= OnMousePress;
			}
		}

		
		DateTime _lastOpenedAt;

        public void EnterPlacementMode(UIScreenLoader placementHUD)
        {
			// Placement is only accepted inside build mode; otherwise the call is logged and
			// ignored.
			if (!_isInBuildMode)
			{
				Debug.LogError("Attempted to start item placement outside of build mode, see if UI reflects its state properly");
				return;
			}
			
            this._buildModePlacementHostScreen = placementHUD;

			// The tool exists only after SetupTools, so before it runs the host screen is stored
			// but nothing is enabled.
			if(PlaceItemTool != null)
				PlaceItemTool.Enable(_inputManager);
		}

        public bool ExitPlacementMode()
        {
			// Returns true only when a placement screen was open and has been closed; the tool is
			// disabled either way.
			if (PlaceItemTool != null)
			{
				PlaceItemTool.Disable(_inputManager);
			}
			
			if(_buildModePlacementHostScreen != null)
			{
				_buildModePlacementHostScreen.ScreenView.Close();
                _buildModePlacementHostScreen = null;
				return true;
            }
			
			return false;
		}

		public bool CanAccessBuildMode()
		{
			// Build mode can be entered only when it is not already active.
			return !_isInBuildMode;
		}

		async UniTask InitGridPlane()
		{
			var gridPlaneObj = await Addressables.InstantiateAsync(_buildConfig.GridPlane);
			_gridPlane = gridPlaneObj.GetComponent<GridPlaneComponent>();
			// The new plane starts hidden, because the mode flag is still false during init.
			_gridPlane?.SetEnabled(isInBuildMode);
		}

		void SetupTools()
		{
			// The tools persist until ExitBuildMode clears AreaSelectorGo, and while it exists
			// repeated calls do nothing.
			if(AreaSelectorGo) // Already Created
				return;
			
			var map = ServiceLocator.Active.Get<MapLoader>().MapToUse;

			_heightControls.Init(map);
			
			AreaSelectorGo = new GameObject("BuildModePlaceDecorationSelector")
					.AddComponent<BuildModePlaceDecorationSelector>();
			AreaSelectorGo.Initialize(_physicsMaskLayer.maskItemNoWallsPlacement, _physicsMaskLayer.maskItemPlacement, map, _buildConfig,
				_heightControls, _selectorOptions);
			// The area selector starts inactive, and OnMousePress reads its active state to tell
			// whether a selection is in progress.
			AreaSelectorGo.gameObject.SetActive(false);
			
			ItemSelectorGo = new GameObject("BuildModeItemSelector")
					.AddComponent<BuildModeStaticItemSelector>();
			ItemSelectorGo.Initialize(_physicsMaskLayer.maskItemSelection, _selectorOptions);

			// The placement tool works through the area selector built just above.
			PlaceItemTool = new GameplayPlaceItemTool(this, ServiceLocator.Active.Get<EventBus>(), Inventory, _inputManager, AreaSelectorGo);
		}

		void SetupCharacter()
		{
			_playerEquipmentService.EquipmentMediator.SetEquipmentOverride(BuildConfig.EquippableItemDuringMode);
		}

		void ResetCharacter()
		{
			_playerEquipmentService.EquipmentMediator.SetEquipmentOverride(null);
		}

		void OnBuildModeChanged()
		{
			var characterMaster = ServiceLocator.Active.Get<CharacterMaster>();
			// Character control is off for the whole build session, and the camera is retargeted
			// to ControllingCharacterGO.
			characterMaster.IsCharacterActive = !_isInBuildMode;
			var cameraSystem = ServiceLocator.Active.Get<CameraSystem>();
			cameraSystem.SetCameraTarget(characterMaster.ControllingCharacterGO);
			
			_gridPlane?.SetEnabled(isInBuildMode);
			
			OnBuildModeStateChanged.Invoke(_isInBuildMode);
		}

        /// <summary>
        /// False when the selector was never created or its object is inactive.
        /// </summary>
        public bool IsItemPlacementSelectionEnabled() => ItemSelectorGo != null && ItemSelectorGo.gameObject.activeSelf;

        public void SetItemPlacementSelectionEnabled(bool active)
        {
            if (ItemSelectorGo != null)
                ItemSelectorGo.gameObject.SetActive(active);
        }

        public void SetOcclusionPosition(Vector3 position)
        {
	        // Before init finishes the height controls are null, and the request is ignored.
	        if (_heightControls != null)
	        {
		        _heightControls.SetVisibilityPosition(position);
	        }
        }

        void OnMousePress()
		{
			// Do not refresh search if selection tools are active.
			if (AreaSelectorGo.gameObject.activeSelf)
				return;
			
			// Raycasts under the cursor against the build-mode occlusion layer. A hit moves the
			// occlusion target, and a miss leaves it where it was.
			var cameraSystem = ServiceLocator.Active.Get<CameraSystem>();
			if (cameraSystem.Targeting.FindByLayerUnderCursor(_physicsMaskLayer.maskBuildModeOcclusion, out var hit))
			{
				SetOcclusionPosition(hit.point);
			}
		}
    }
}
