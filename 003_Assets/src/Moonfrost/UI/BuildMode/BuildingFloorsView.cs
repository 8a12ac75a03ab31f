/*
 * Runs the build-floors screen of build mode: the player drags out floor tiles with the mouse,
 * sees their running cost, and on confirmation is charged from the tool inventory and the tiles
 * are placed for real. Initialize fetches services, opens a height-controls screen and then starts
 * InitializeTools without waiting for it. InitializeTools loads a handle prefab through
 * Addressables and builds a cost calculator, a grid selector and a build tool, and the tool and
 * the cost view share that one calculator. Mouse press and release go to the tool, and Update
 * drives the selector each frame. Close tears down the tools, the handle instance and the
 * height-controls screen.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.CameraService;
using Moonfrost.Configurations;
using Moonfrost.Input;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.UI.Components;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Editing;
using Moonfrost.PlayerData;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;
using UnityEngine.ResourceManagement.AsyncOperations;
using Object = UnityEngine.Object;

namespace Moonfrost.UI.BuildMode
{
    public class BuildingFloorsView : UIScreenView
    {
        [SerializeField] private UIScreenDefinition _heightControlsScreenDefinition;
        [SerializeField] private UIScreenDefinition _floorSkinListScreenDefinition;
        [SerializeField] private UIFloorSkinViewer _selectedFloorSkinViewer;
        [SerializeField] private BuildingCostView _buildingCostView;
        [SerializeField] private LocalizedString _insufficientResourcesErrorText;
        
        private BuildModeFloorGridSelector _floorGridSelector;
        private BuildModeBuildFloorTool _buildFloorTool;
        /// <summary>
        /// Created with Addressables.InstantiateAsync in InitializeTools, and Close gives it back
        /// with Addressables.ReleaseInstance.
        /// </summary>
        private GameObject _floorHandleGameObject;
        private PlayerProfile _playerProfile;
        private UIManager _uiManager;
        private BuildModeSessionTracker _sessionTracker;
        private InputManager _inputManager;
        private Map _map; 
        /// <summary>
        /// Kept so that Close can unload the height-controls screen opened in Initialize; Close
        /// sets it to null afterwards.
        /// </summary>
        private UIScreenLoader _heightControlsScreenLoader;
        private BuildModeFloorSkinCostCalculator _floorSkinCostCalculator;
        /// <summary>
        /// Last skin applied to the build tool; it is only stored when the tool already exists.
        /// </summary>
        private FloorSkin _skin;
        
        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            
            _map = ServiceLocator.Active.Get<MapLoader>().MapToUse;
            _playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
            _uiManager = ServiceLocator.Active.Get<UIManager>();
            // The height-controls screen is loaded with no payload and stays open until Close
            // unloads it.
            _heightControlsScreenLoader = _uiManager.LoadScreen(_heightControlsScreenDefinition, null);
            // Setup is fire-and-forget, so the tool, selector and cost calculator fields stay null
            // until it finishes; the input, skin and update handlers check for that.
            InitializeTools().Forget();
        }

        public override void Close()
        {
            _floorGridSelector.CleanUp();
            _buildFloorTool.CleanUp();
            // Pairs with the Addressables.InstantiateAsync in InitializeTools.
            Addressables.ReleaseInstance(_floorHandleGameObject);
            _heightControlsScreenLoader.Unload();
            _heightControlsScreenLoader = null;
            
            base.Close();
        }

        private void OnEnable()
        {
            _inputManager = ServiceLocator.Active.Get<InputManager>();
            if (_inputManager != null)
            {
                // Removing each handler before adding it leaves a single subscription even when
                // the screen is enabled repeatedly.
                _inputManager.BuildModeInputMap.OnMousePressAction -= StartSelection;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction -= FinishSelection;
                _inputManager.BuildModeInputMap.OnMousePressAction += StartSelection;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction += FinishSelection;
            }

            // On an early enable the calculator may not exist yet; InitializeTools subscribes once
            // it creates it.
            if (_floorSkinCostCalculator != null)
            {
                _floorSkinCostCalculator.OnCostsChanged -= OnCostsChanged;
                _floorSkinCostCalculator.OnCostsChanged += OnCostsChanged;
            }
        }

        /// <summary>
        /// Undoes the OnEnable subscriptions so a disabled screen ignores mouse input and cost
        /// changes.
        /// </summary>
        private void OnDisable()
        {
            if (_inputManager != null)
            {
                _inputManager.BuildModeInputMap.OnMousePressAction -= StartSelection;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction -= FinishSelection;
            }

            if (_floorSkinCostCalculator != null)
            {
                _floorSkinCostCalculator.OnCostsChanged -= OnCostsChanged;
            }
        }

        private void StartSelection()
        {
            if (_buildFloorTool != null)
            {
                _buildFloorTool.StartSelection();
            }
        }

        private void FinishSelection()
        {
            if (_buildFloorTool != null)
            {
                _buildFloorTool.FinishSelection();
            }
        }

        public override bool OnBackPressed()
        {
            Close();
            return true;
        }

        public void OnConfirm()
        {
            ConfirmFloorBuilding().Forget();
        }

        public void OpenFloorSkinList()
        {
            // The skin list gets SetFloorSkin as its callback, so a picked skin comes back through
            // that method.
            BuildingFloorSkinListPayload buildingFloorSkinListPayload = new BuildingFloorSkinListPayload(SetFloorSkin);
            _uiManager.LoadScreen(_floorSkinListScreenDefinition, buildingFloorSkinListPayload);
        }

        private void SetFloorTileId(string tileId)
        {
            if (_buildFloorTool == null)
            {
                return;
            }
            
            _buildFloorTool.SetFloorTileId(tileId);
        }

        private void SetFloorSkin(FloorSkin skin)
        {
            // A skin chosen before the tool exists is dropped and not stored in _skin.
            if (_buildFloorTool == null)
            {
                return;
            }
            
            _skin = skin;
            _buildFloorTool.SetFloorSkin(_skin);

            if (_selectedFloorSkinViewer != null)
            {
                // The preview refresh is fire-and-forget; the tool has already received the new
                // skin by this point.
                _selectedFloorSkinViewer.RefreshView(skin).Forget();
            }
        }
        
        /// <summary>
        /// Charges the total cost, turns the placeholder tiles into saved floor tiles, records them
        /// and closes the screen.
        /// </summary>
        private async UniTask ConfirmFloorBuilding()
        {
            Dictionary<string, int> costDictionary = _floorSkinCostCalculator.GetTotalCosts();
            // Validate money
            if (BuildModeCostValidator.ValidateBuildCost(costDictionary, _playerProfile.ToolInventory) == BuildModeCostValidator.ValidationState.InsufficientResources)
            {
                // If the player can't pay, a notification appears only when an error text is set;
                // in both cases nothing is charged or placed.
                if (_insufficientResourcesErrorText.IsEmpty == false)
                {
                    _uiManager.OpenGameplayNotification("BUILD_MODE_WALL_PAINT_ERROR",
                        await _insufficientResourcesErrorText.GetLocalizedStringAsync());
                }
                return;
            }

            // Payment is taken and the calculator cleared before any of the awaited placement
            // below.
            BuildModeCostValidator.ConsumeCost(costDictionary, _playerProfile.ToolInventory);
            _floorSkinCostCalculator.ClearCosts();
            
            // The event's third argument is the tool's added-floor count, read before the
            // placeholders are cleared; the other counts are zero.
            ServiceLocator.Active.Get<EventBus>().Publish(new GameEvent.BuildModeConfirmedEventArgs(0,0, _buildFloorTool.FloorAddedCount, 0));

            // The placeholder tiles are copied into a new list before ClearPlaceholderFloor runs,
            // so the tiles to place are still known after the placeholders are removed.
            List<DataFloorTile> placeholder = new List<DataFloorTile>(_map.Floor.GridFloorPlaceholder.GetAll());
            await _buildFloorTool.ClearPlaceholderFloor();
            
            // Place building
            await _map.Floor.AddFloorTilesSaved(placeholder.ToArray());
            // The same copied list goes to the session tracker after the tiles are saved, and only
            // then does the screen close.
            _sessionTracker.AddFloorsPlaced(placeholder);
            Close();
        }
        
        /// <summary>
        /// The steps follow their dependencies: the handle must be instantiated before the grid
        /// selector, which takes its BuildModeFloorHandle. The cost calculator must exist before
        /// the build tool that receives it.
        /// </summary>
        private async UniTask InitializeTools()
        {
            BuildModeService buildModeService = ServiceLocator.Active.Get<BuildModeService>();
           
            MapDataLoaderService mapDataLoaderService = ServiceLocator.Active.Get<MapDataLoaderService>();
            CameraInputTargeting cameraInputTargeting = ServiceLocator.Active.Get<CameraSystem>().Targeting;
            PhysicsConfigService physicsConfigService = ServiceLocator.Active.Get<PhysicsConfigService>();
            
            BuildFloorConfig buildFloorConfig = buildModeService.BuildConfig.BuildFloorConfig;
            BuildModeAudioConfig buildModeAudioConfig = buildModeService.BuildConfig.BuildModeAudioConfig;
            MapEditorSelectorOptions mapEditorSelectorOptions = buildModeService.SelectorOptions;
            AudioSystem.AudioManager audioManager = ServiceLocator.Active.Get<AudioSystem.AudioManager>();
            _sessionTracker = buildModeService.SessionTracker;
            
            AsyncOperationHandle<GameObject> handlePrefab = Addressables.InstantiateAsync(buildFloorConfig.HandlePrefab);
            await handlePrefab;
            _floorHandleGameObject = handlePrefab.Result;
            BuildModeFloorHandle floorHandle = _floorHandleGameObject.GetComponent<BuildModeFloorHandle>();

            _floorSkinCostCalculator = new BuildModeFloorSkinCostCalculator(mapDataLoaderService.FloorSkinAccessor);
            // The grid selector is given the wall-building mask from the physics config.
            _floorGridSelector = new BuildModeFloorGridSelector(cameraInputTargeting, floorHandle, mapEditorSelectorOptions, physicsConfigService.MaskLayers.maskWallBuilding);
            _buildFloorTool = new BuildModeBuildFloorTool(_map.Floor, _floorGridSelector, audioManager, buildModeAudioConfig, _floorSkinCostCalculator);
            
            // The cost view and the build tool share this one calculator, and OnCostsChanged
            // refreshes the view whenever it reports a change.
            _buildingCostView.SetCost(_floorSkinCostCalculator);
            // The subscription is made here as well as in OnEnable because the screen may already
            // be enabled when the calculator is created. Removing the handler first avoids a
            // double subscription.
            _floorSkinCostCalculator.OnCostsChanged -= OnCostsChanged;
            _floorSkinCostCalculator.OnCostsChanged += OnCostsChanged;

            // The default skin is loaded through the map floor. The tile id is set before the
            // skin, using the same setters as player choices.
            FloorSkin skin = await _map.Floor.LoadFloorSkin(_map.Floor.FloorConfig.DefaultSkinId);

            SetFloorTileId(_map.Floor.FloorConfig.DefaultFloorTileId);
            SetFloorSkin(skin);
        }

        private void OnCostsChanged()
        {
            if (_buildingCostView != null)
            {
                _buildingCostView.RefreshCosts();
            }
        }
        
        /// <summary>
        /// Polls the selector every frame once InitializeTools has created it.
        /// </summary>
        private void Update()
        {
            if (_floorGridSelector != null)
            {
                _floorGridSelector.UpdateSelector();
            }
        }
    }
}
