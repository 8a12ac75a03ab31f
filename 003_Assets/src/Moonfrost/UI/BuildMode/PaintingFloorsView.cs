/*
 * Runs the floor-painting screen of build mode: the player selects floor tiles with the mouse and
 * picks a skin, sees the running cost, and on confirmation is charged and the chosen skins are
 * saved onto those tiles. Initialize fetches services, starts InitializeTools without waiting for
 * it, and opens a height-controls screen. InitializeTools creates one cost calculator that is
 * shared by a floor-tile selector, a paint tool and the cost view, and then applies the map's
 * default skin. Mouse press and release go to the paint tool, and the inventory input opens the
 * skin list. Close cleans up the selector and the tool and unloads the height-controls screen.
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
using UnityEngine.Localization;
using Object = UnityEngine.Object;

namespace Moonfrost.UI.BuildMode
{
    public class PaintingFloorsView : UIScreenView
    {
        [SerializeField] private UIScreenDefinition _heightControlsScreenDefinition;
        [SerializeField] private UIScreenDefinition _floorSkinListScreenDefinition;
        [SerializeField] private UIFloorSkinViewer _selectedFloorSkinViewer;
        [SerializeField] private LocalizedString _insufficientResourcesErrorText;
        [SerializeField] private BuildingCostView _buildingCostView;
        
        /// <summary>
        /// Created in InitializeTools and null until then.
        /// </summary>
        private BuildModeFloorTileSelector _floorSelector;
        private BuildModePaintFloorTool _paintFloorTool;
        /// <summary>
        /// Taken from the build mode service and passed to the paint tool; this view never records
        /// anything to it directly.
        /// </summary>
        private BuildModeSessionTracker _buildModeSessionTracker;
        private BuildModeFloorSkinCostCalculator _floorSkinCostCalculator;
        private Map _map;
        private UIManager _uiManager;
        private InputManager _inputManager;
        private UIScreenLoader _heightControlsScreenLoader;
        private PlayerProfile _playerProfile;
        /// <summary>
        /// Last skin passed to SetSkin.
        /// </summary>
        private FloorSkin _floorSkin;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            _map = ServiceLocator.Active.Get<MapLoader>().MapToUse;
            _playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
            // Not awaited, so the tool fields stay null until setup finishes; the mouse handlers
            // check for that.
            InitializeTools().Forget();
            _uiManager = ServiceLocator.Active.Get<UIManager>();
            _heightControlsScreenLoader = _uiManager.LoadScreen(_heightControlsScreenDefinition, null);
        }

        public override void Close()
        {
            // This screen creates no Addressables instance, so cleanup covers only the selector,
            // the tool and the height-controls screen.
            _floorSelector.CleanUp();
            _paintFloorTool.CleanUp();
            _heightControlsScreenLoader.Unload();
            _heightControlsScreenLoader = null;
            base.Close();
        }

        public override bool OnBackPressed()
        {
            Close();
            return true;
        }

        /// <summary>
        /// Called back from the skin list and used for the default skin. Unlike SetFloorSkin in the
        /// building screen, it expects the paint tool to exist already.
        /// </summary>
        private void SetSkin(FloorSkin floorSkin)
        {
            _floorSkin = floorSkin;
            _paintFloorTool.SetFloorSkin(floorSkin);

            if (_selectedFloorSkinViewer != null)
            {
                _selectedFloorSkinViewer.RefreshView(floorSkin).Forget();
            }
        }

        private void OnEnable()
        {
            _inputManager = ServiceLocator.Active.Get<InputManager>();

            if (_inputManager != null)
            {
                // Each handler is removed before it is added, so repeated enables leave a single
                // subscription.
                _inputManager.BuildModeInputMap.OnMousePressAction -= StartSelection;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction -= FinishSelection;
                // The inventory input opens the floor skin list while this screen is enabled.
                _inputManager.UIInputMap.OnOpenInventoryAction -= OnOpenInventory;
                
                _inputManager.BuildModeInputMap.OnMousePressAction += StartSelection;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction += FinishSelection;
                _inputManager.UIInputMap.OnOpenInventoryAction += OnOpenInventory;
            }
            
            // The calculator is null on an early enable; InitializeTools subscribes once it
            // exists.
            if (_floorSkinCostCalculator != null)
            {
                _floorSkinCostCalculator.OnCostsChanged -= OnCostsChanged;
                _floorSkinCostCalculator.OnCostsChanged += OnCostsChanged;
            }
        }

        private void OnDisable()
        {
            if (_inputManager != null)
            {
                _inputManager.BuildModeInputMap.OnMousePressAction -= StartSelection;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction -= FinishSelection;
                _inputManager.UIInputMap.OnOpenInventoryAction -= OnOpenInventory;
            }
            
            if (_floorSkinCostCalculator != null)
            {
                _floorSkinCostCalculator.OnCostsChanged -= OnCostsChanged;
            }
        }

        public void OnConfirm()
        {
            ConfirmFloorPainting().Forget();
        }
        
        private void StartSelection()
        {
            if (_paintFloorTool != null)
            {
                _paintFloorTool.StartSelection();
            }
        }

        private void FinishSelection()
        {
            if (_paintFloorTool != null)
            {
                _paintFloorTool.FinishSelection();
            }
        }

        private void OnOpenInventory()
        {
            OpenFloorSkinList();
        }

        public void OpenFloorSkinList()
        {
            // SetSkin is the callback, so a skin picked in the list reaches both the paint tool
            // and the preview.
            BuildingFloorSkinListPayload buildingFloorSkinListPayload = new BuildingFloorSkinListPayload(SetSkin);
            _uiManager.LoadScreen(_floorSkinListScreenDefinition, buildingFloorSkinListPayload);
        }
        
        /// <summary>
        /// Charges the total cost, then writes each placeholder tile's skin to the saved floor at
        /// that tile's position, and closes the screen.
        /// </summary>
        private async UniTask ConfirmFloorPainting()
        {
            Dictionary<string, int> costDictionary = _floorSkinCostCalculator.GetTotalCosts();
            // Validate money
            if (BuildModeCostValidator.ValidateBuildCost(costDictionary,_playerProfile.ToolInventory) == BuildModeCostValidator.ValidationState.InsufficientResources)
            {
                // If the player can't pay, a notification appears only when an error text is set;
                // nothing is charged or painted.
                if (_insufficientResourcesErrorText.IsEmpty == false)
                {
                    _uiManager.OpenGameplayNotification("BUILD_MODE_FLOOR_PAINT_ERROR",
                        await _insufficientResourcesErrorText.GetLocalizedStringAsync());
                }
                return;
            }
            
            // Payment is taken and the costs cleared before the awaited skin writes.
            BuildModeCostValidator.ConsumeCost(costDictionary, _playerProfile.ToolInventory);
            _floorSkinCostCalculator.ClearCosts();
            
            // The placeholder tiles are copied before ClearPlaceholderFloors runs, so each tile's
            // position and skin are kept for the writes below.
            List<DataFloorTile> placeholder = new List<DataFloorTile>(_map.Floor.GridFloorPlaceholder.GetAll());
            await _paintFloorTool.ClearPlaceholderFloors();
            
            // One task per tile lets all the skin writes run at once. With no placeholders the
            // array is empty, WhenAll completes at once, and the screen still closes.
            UniTask[] tasks = new UniTask[placeholder.Count];
            for (int i = 0; i < placeholder.Count; i++)
            {
                DataFloorTile elem = placeholder[i];
                tasks[i] = _map.Floor.SetFloorSkinSaved(elem.Position, elem.FloorSkin);
            }
            
            await UniTask.WhenAll(tasks);
            Close();
        }

        private void UpdateConfirmCost()
        {
            // Refreshes only once both the cost view and the paint tool exist.
            if (_buildingCostView != null && _paintFloorTool != null)
            {
                _buildingCostView.RefreshCosts();
            }
        }

        /// <summary>
        /// The shared cost calculator is created before the paint tool that takes it. The cost view
        /// is bound to the calculator before the default skin is applied.
        /// </summary>
        private async UniTask InitializeTools()
        {
            BuildModeService buildModeService = ServiceLocator.Active.Get<BuildModeService>();
            
            MapDataLoaderService mapDataLoaderService = ServiceLocator.Active.Get<MapDataLoaderService>();
            CameraInputTargeting cameraInputTargeting = ServiceLocator.Active.Get<CameraSystem>().Targeting;
            PhysicsConfigService physicsConfigService = ServiceLocator.Active.Get<PhysicsConfigService>();
            
            BuildModeAudioConfig buildModeAudioConfig = buildModeService.BuildConfig.BuildModeAudioConfig;
            MapEditorSelectorOptions mapEditorSelectorOptions = buildModeService.SelectorOptions;
            AudioSystem.AudioManager audioManager = ServiceLocator.Active.Get<AudioSystem.AudioManager>();
            _buildModeSessionTracker = buildModeService.SessionTracker;
            
            _floorSkinCostCalculator = new BuildModeFloorSkinCostCalculator(mapDataLoaderService.FloorSkinAccessor);
            // The tile selector uses the floor mask from the physics config, while the building
            // screen's grid selector uses the wall-building mask.
            _floorSelector = new BuildModeFloorTileSelector(cameraInputTargeting, mapEditorSelectorOptions, physicsConfigService.MaskLayers.maskFloor);
            _paintFloorTool = new BuildModePaintFloorTool(_map.Floor, _floorSelector, audioManager, buildModeAudioConfig, _floorSkinCostCalculator, _buildModeSessionTracker);
            
            _buildingCostView.SetCost(_floorSkinCostCalculator);
            // The subscription is made here because OnEnable may have run before the calculator
            // existed; removing the handler first prevents a double subscription.
            _floorSkinCostCalculator.OnCostsChanged -= OnCostsChanged;
            _floorSkinCostCalculator.OnCostsChanged += OnCostsChanged;
            
            // The default skin comes straight from the floor skin accessor, and SetSkin then hands
            // it to the tool and the preview.
            FloorSkin floorSkin = await mapDataLoaderService.FloorSkinAccessor.GetAsync(_map.Floor.FloorConfig.DefaultSkinId);
            SetSkin(floorSkin);
        }

        private void OnCostsChanged()
        {
            UpdateConfirmCost();
        }
    }
}
