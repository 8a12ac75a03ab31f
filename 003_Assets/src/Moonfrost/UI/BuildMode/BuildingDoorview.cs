/*
 * Runs the door placement screen. It opens a height-controls screen and builds a placement
 * selector, a cost calculator and a build-door tool that share the selected door. The door comes
 * from a BuildingDoorViewPayload or else from the configured default id, and the door list changes
 * it later by calling SetDoor. Each click executes the tool, shows a localized notification for
 * each failure result and refreshes the costs. Rotate cycles the door's rotation, and cancel or
 * back closes the screen.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Input;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.PlayerData.Goals;
using Moonfrost.CameraService;
using Moonfrost.Configurations;
using Moonfrost.WorldMap.Editing;
using Moonfrost.AudioSystem;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;

namespace Moonfrost.UI.BuildMode
{
    public class BuildingDoorView : UIScreenView
    {
        [SerializeField] private UIScreenDefinition _heightControlsScreenDefinition;
        [SerializeField] private UIScreenDefinition _doorListScreenDefinition;
        [SerializeField] private Components.UIItemViewer _selectedItemViewer;
        [SerializeField] private BuildingCostView _buildingCostView;
        
        /// <summary>
        /// Messages for the four failure results of BuildModeBuildDoorTool.Execute, shown by
        /// OnMouseClickAction.
        /// </summary>
        [SerializeField] private LocalizedString _insufficientResourcesErrorText;
        [SerializeField] private LocalizedString _doorNotSelectedErrorText;
        [SerializeField] private LocalizedString _invalidSpaceErrorText;
        [SerializeField] private LocalizedString _notAttachedToWallErrorText;
        
        private BuildModeDoorPlacementSelector _doorPlacementSelector;
        private BuildModeBuildDoorTool _buildDoorTool;
        private UIManager _uiManager;
        private InputManager _inputManager;
        private Map _map;
        private UIScreenLoader _heightControlsScreenLoader;
        /// <summary>
        /// Given to both the build tool and the cost view; SetDoor updates it before the cost view
        /// refreshes.
        /// </summary>
        private BuildModeDoorCalculator _buildModeDoorCalculator;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);

            _map = ServiceLocator.Active.Get<MapLoader>().MapToUse;
            _uiManager = ServiceLocator.Active.Get<UIManager>();
            _heightControlsScreenLoader = _uiManager.LoadScreen(_heightControlsScreenDefinition);

            ClientItemAccessor doorAccessor = null;
            if (screenLoader.DataDefinition is BuildingDoorViewPayload doorViewPayload)
                doorAccessor = doorViewPayload.SelectedDoor;
            
            // The method runs synchronously up to its only await, so the selector, tool and
            // calculator exist when Initialize returns; only resolving the default door may finish
            // later.
            InitializeTools(doorAccessor).Forget();
        }

        public override void Close()
        {
            // Depends on InitializeTools having created the selector, which happens inside
            // Initialize.
            _doorPlacementSelector.CleanUp();
            
            _heightControlsScreenLoader.Unload();
            _heightControlsScreenLoader = null;
            
            base.Close();
        }

        public override bool OnBackPressed()
        {
            Close();
            return true;
        }
        
        private void OnEnable()
        {
            _inputManager = ServiceLocator.Active.Get<InputManager>();
            if (_inputManager != null)
            {
                // Each handler is removed before it is added, so repeated enables never subscribe
                // it twice.
                _inputManager.UIInputMap.OnOpenInventoryAction -= OnOpenInventoryAction;
                _inputManager.UIInputMap.OnOpenInventoryAction += OnOpenInventoryAction;
                
                _inputManager.BuildModeInputMap.OnRotateItemAction -= OnRotateAction;
                _inputManager.BuildModeInputMap.OnRotateItemAction += OnRotateAction;

                _inputManager.BuildModeInputMap.OnMouseClickAction -= OnMouseClickAction;
                _inputManager.BuildModeInputMap.OnMouseClickAction += OnMouseClickAction;
                
                _inputManager.BuildModeInputMap.OnCancelAction  -= OnCancelAction;
                _inputManager.BuildModeInputMap.OnCancelAction  += OnCancelAction;
            }
        }

        private void OnDisable()
        {
            // Disabling only hides the selector's handle; the full CleanUp is left to Close.
            if (_doorPlacementSelector != null)
                _doorPlacementSelector.HideHandle();
            
            if (_inputManager != null)
            {
                _inputManager.UIInputMap.OnOpenInventoryAction -= OnOpenInventoryAction;
                
                _inputManager.BuildModeInputMap.OnRotateItemAction -= OnRotateAction;
                _inputManager.BuildModeInputMap.OnMouseClickAction -= OnMouseClickAction;
                _inputManager.BuildModeInputMap.OnCancelAction -= OnCancelAction;
            }
        }

        private void OnOpenInventoryAction()
        {
        }

        /// <summary>
        /// SetDoor is handed to the list screen, which invokes it with the pick and then closes
        /// itself.
        /// </summary>
        public void OpenDoorList()
        {
            BuildingDoorsListViewPayload payload = new BuildingDoorsListViewPayload(SetDoor);
            _uiManager.LoadScreen(_doorListScreenDefinition, payload);
        }
        
        /// <summary>
        /// Sends one door to every consumer, and each consumer is null-checked so a call before
        /// InitializeTools has built them does no harm. The calculator takes the new door before
        /// RefreshCosts, so the displayed cost matches that door.
        /// </summary>
        private void SetDoor(ClientItemAccessor door)
        {
            if (_buildDoorTool != null)
                _buildDoorTool.SetDoorDefinition(door);

            if (_selectedItemViewer != null)
                _selectedItemViewer.RefreshView(door);
            
            if(_buildModeDoorCalculator != null)
                _buildModeDoorCalculator.SetDoorItem(door);

            if (_buildingCostView != null)
                _buildingCostView.RefreshCosts();
        }

        private void OnMouseClickAction()
        {
            BuildModeBuildDoorTool.ExecutionResult result = _buildDoorTool.Execute();

            // Only these four failure results show a notification, all under the same id; any
            // other result shows nothing.
            switch (result)
            {
                case BuildModeBuildDoorTool.ExecutionResult.InsufficientResources:
                {
                    _uiManager.OpenGameplayNotification("BUILD_MODE_DOORS_ERROR", _insufficientResourcesErrorText.GetLocalizedString());
                    break;
                }
                
                case BuildModeBuildDoorTool.ExecutionResult.DoorNotSelected:
                {
                    _uiManager.OpenGameplayNotification("BUILD_MODE_DOORS_ERROR", _doorNotSelectedErrorText.GetLocalizedString());
                    break;
                }
                
                case BuildModeBuildDoorTool.ExecutionResult.InvalidSpace:
                {
                    _uiManager.OpenGameplayNotification("BUILD_MODE_DOORS_ERROR", _invalidSpaceErrorText.GetLocalizedString());
                    break;
                }
                
                case BuildModeBuildDoorTool.ExecutionResult.NotAttachedToWall:
                {
                    _uiManager.OpenGameplayNotification("BUILD_MODE_DOORS_ERROR", _notAttachedToWallErrorText.GetLocalizedString());
                    break;
                }
            }

            // Costs are refreshed after every click, whatever the result.
            if(_buildingCostView != null)
                _buildingCostView.RefreshCosts();
        }

        private void OnCancelAction()
        {
            Close();
        }

        private void OnRotateAction()
        {
            if (_buildDoorTool != null)
                _buildDoorTool.SelectNextRotation();
        }

        /// <summary>
        /// Creates the calculator first because both the tool and the cost view take it. If no door
        /// was passed in, the default id from BuildDoorConfig is resolved through ItemDataService
        /// before SetDoor runs.
        /// </summary>
        private async UniTask InitializeTools(ClientItemAccessor selectedDoor)
        {
            BuildModeService buildModeService = ServiceLocator.Active.Get<BuildModeService>();
            CameraInputTargeting cameraInput = ServiceLocator.Active.Get<CameraSystem>().Targeting;
            PhysicsConfigService physicsConfigService = ServiceLocator.Active.Get<PhysicsConfigService>();
            PlayerProfile playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
            AudioManager audioManager = ServiceLocator.Active.Get<AudioManager>();
            
            MapEditorSelectorOptions selectorOptions = buildModeService.SelectorOptions;

            _buildModeDoorCalculator = new BuildModeDoorCalculator();
            
            _doorPlacementSelector = new BuildModeDoorPlacementSelector(_map, cameraInput, selectorOptions, physicsConfigService.MaskLayers.maskDoorPlacement);

            _buildDoorTool = new BuildModeBuildDoorTool(_doorPlacementSelector, playerProfile.ToolInventory, audioManager, buildModeService.BuildConfig.BuildModeAudioConfig, buildModeService.SessionTracker, _buildModeDoorCalculator);

            _buildingCostView.SetCost(_buildModeDoorCalculator);

            if (selectedDoor == null)
            {
                string defaultDoorId = buildModeService.BuildConfig.BuildDoorConfig.DefaultDoorId;
                selectedDoor = await ServiceLocator.Active.Get<ItemDataService>().GetItemAccessor(defaultDoorId);
            }
            SetDoor(selectedDoor);
        }

        /// <summary>
        /// Advances the placement selector once per frame while the view is enabled.
        /// </summary>
        private void Update()
        {
            _doorPlacementSelector.UpdateSelector();
        }
    }
}
