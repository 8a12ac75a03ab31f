/*
 * Runs the build-mode demolition screen. On initialization it opens a height-controls screen,
 * flags the structures the session tracker reports as added as build previews, and wires a chain
 * of selectors into a demolish tool. While enabled, it switches off item placement selection in
 * BuildModeService, and mouse press and release start and finish the tool's selection. Back,
 * cancel and confirm all end in Close, which unloads the height controls and clears the preview
 * flags.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.AudioSystem;
using Moonfrost.CameraService;
using Moonfrost.Configurations;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Input;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Editing;
using UnityEngine;

namespace Moonfrost.UI.BuildMode
{
    public class BuildModeDemolishingView : UIScreenView
    {
        /// <summary>
        /// Loaded alongside this screen; the loader is kept so Close can unload it.
        /// </summary>
        [SerializeField] private UIScreenDefinition _heightControlsScreenDefinition;
        
        /// <summary>
        /// Built by InitializeTools during Initialize; before that they are null, which the
        /// handlers and OnDisable check for.
        /// </summary>
        private BuildModeDemolishingSelector _demolishSelector;
        private BuildModeDemolishTool _buildModeDemolishTool;
        private UIManager _uiManager;
        private InputManager _inputManager;
        private Map _map;        
        private UIScreenLoader _heightControlsScreenLoader;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);

            // Fetched first because SetRefundableStructuresMaterial and InitializeTools both read
            // _map.
            _map = ServiceLocator.Active.Get<MapLoader>().MapToUse;
            _uiManager = ServiceLocator.Active.Get<UIManager>();
            _heightControlsScreenLoader = _uiManager.LoadScreen(_heightControlsScreenDefinition);
            
            // The preview flag stays on for as long as this screen is open; Close passes false to
            // clear it.
            SetRefundableStructuresMaterial(true);

            InitializeTools().Forget();
        }

        public override void Close()
        {
            _heightControlsScreenLoader.Unload();
            _heightControlsScreenLoader = null;
            
            SetRefundableStructuresMaterial(false);

            base.Close();
        }

        public override bool OnBackPressed()
        {
            Close();
            return true;
        }
        
        /// <summary>
        /// Execute is not awaited, so the screen closes at once while demolition continues
        /// asynchronously; with no tool, confirming only closes.
        /// </summary>
        public void OnConfirm()
        {
            if (_buildModeDemolishTool != null)
                _buildModeDemolishTool.Execute().Forget();
            
            Close();
        }

        private void OnEnable()
        {
            // Routes clicks away from normal item placement; OnDisable turns placement selection
            // back on.
            ServiceLocator.Active.Get<BuildModeService>().SetItemPlacementSelectionEnabled(false);

            _inputManager = ServiceLocator.Active.Get<InputManager>();
            if (_inputManager != null)
            {
                // Removing before adding leaves exactly one subscription even if OnEnable runs
                // again.
                _inputManager.BuildModeInputMap.OnMousePressAction -= OnMousePress;
                _inputManager.BuildModeInputMap.OnMousePressAction += OnMousePress;

                _inputManager.BuildModeInputMap.OnMouseReleaseAction -= OnMouseRelease;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction += OnMouseRelease;
                
                _inputManager.BuildModeInputMap.OnCancelAction -= OnCancelAction;
                _inputManager.BuildModeInputMap.OnCancelAction += OnCancelAction;
            }
        }

        private void OnDisable()
        {
            ServiceLocator.Active.Get<BuildModeService>().SetItemPlacementSelectionEnabled(true);
            
            // Reverses OnEnable and releases the selector's and tool's state; the null checks
            // cover a disable before Initialize has built them.
            if (_demolishSelector != null)
                _demolishSelector.CleanUp();
            
            if (_buildModeDemolishTool != null)
                _buildModeDemolishTool.CleanUp();
            
            if (_inputManager != null)
            {
                _inputManager.BuildModeInputMap.OnMousePressAction -= OnMousePress;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction -= OnMouseRelease;
                _inputManager.BuildModeInputMap.OnCancelAction -= OnCancelAction;
            }
        }

        /// <summary>
        /// StartSelection on press and FinishSelection on the matching release bracket one
        /// selection in the tool.
        /// </summary>
        private void OnMousePress()
        {
            if (_buildModeDemolishTool != null)
                _buildModeDemolishTool.StartSelection();
        }
        
        private void OnMouseRelease()
        {
            if (_buildModeDemolishTool != null)
               _buildModeDemolishTool.FinishSelection();
        }
        
        private void OnCancelAction()
        {
            Close();
        }
        
        /// <summary>
        /// Builds three selectors (floor grid, wall tile, static item multi-select), each with its
        /// own physics mask, and combines them into one demolishing selector that the tool reads.
        /// The method has no await, so although it is async it finishes before Initialize returns.
        /// </summary>
        private async UniTask InitializeTools()
        {
            AudioManager audioManager = ServiceLocator.Active.Get<AudioManager>();
            BuildModeService buildModeService = ServiceLocator.Active.Get<BuildModeService>();
            CameraInputTargeting cameraInput = ServiceLocator.Active.Get<CameraSystem>().Targeting;
            PhysicsConfigService physicsConfigService = ServiceLocator.Active.Get<PhysicsConfigService>();
            PlayerProfile playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
            EventBus eventBus = ServiceLocator.Active.Get<EventBus>();
            
            MapEditorSelectorOptions selectorOptions = buildModeService.SelectorOptions;
            BuildModeConfig buildConfig = buildModeService.BuildConfig;
            PhysicsMaskLayers maskLayers = physicsConfigService.MaskLayers;
            BuildModeSessionTracker sessionTracker = buildModeService.SessionTracker;
            
            //Floor selector
            BuildModeFloorGridSelector floorSelector = new BuildModeFloorGridSelector(cameraInput, null, selectorOptions, maskLayers.maskFloor);

            //Wall selector
            BuildModeWallTileSelector wallSelector = new BuildModeWallTileSelector(cameraInput, selectorOptions, maskLayers.maskWalls, _map.Walls, false);

            //Item selector
            BuildModeStaticItemMultiSelector itemSelector = new BuildModeStaticItemMultiSelector(cameraInput, selectorOptions, maskLayers.maskItemSelection);

            //Demolish selector
            _demolishSelector = new BuildModeDemolishingSelector(cameraInput, selectorOptions, floorSelector, wallSelector, itemSelector, maskLayers.maskDemolishing);

            //BuildModeDemolishTool
            _buildModeDemolishTool = new BuildModeDemolishTool(_map, _demolishSelector, audioManager, eventBus, playerProfile.BuildInventory, playerProfile.ToolInventory, buildConfig.BuildModeAudioConfig, sessionTracker);
        }
        
        /// <summary>
        /// Floors and walls come back as data, so their scene components are looked up on the map
        /// by position and skipped if none is found. Doors come back as DoorItems and are set
        /// directly. One wall position can hold several WallItems, and each of them is flagged.
        /// </summary>
        private void SetRefundableStructuresMaterial(bool status)
        {
            BuildModeService buildModeService = ServiceLocator.Active.Get<BuildModeService>();
            BuildModeSessionTracker sessionTracker = buildModeService.SessionTracker;

            foreach (DataFloorTile floorTile in sessionTracker.GetAddedFloors())
            {
                if(_map.Floor.TryGetFloorTile(floorTile.Position, out var floorTileComponent))
                    floorTileComponent.SetIsBuildPreview(status);
            }

            foreach (DoorItem door in sessionTracker.GetAddedDoors())
            {
                door.SetIsBuildPreview(status);
            }
            
            foreach (DataWallSegment wallSegment in sessionTracker.GetAddedWalls())
            {
                if (_map.Walls.TryGetWallItem(wallSegment.Position, out var wallItems))
                {
                    foreach (WallItem wallItem in wallItems)
                    {
                        wallItem.SetIsBuildPreview(status);
                    }
                }
            }
        }
    }
}
