/*
 * Runs the wall-building screen of build mode: the player drags out walls on the map grid, adjusts
 * their height, picks a skin, then confirms to pay for and place them. Initialize resolves the map
 * and the height limit, opens a companion height-controls screen, and starts InitializeTools
 * without awaiting it. InitializeTools creates the grid selector, the build tool and the cost
 * calculator that the rest of the class shares, and until it finishes those fields are null, which
 * is why Update, SetSkin and the mouse handlers check them. Mouse press and release from the
 * build-mode input map drive the tool's selection. Confirming validates and consumes the cost,
 * publishes events, turns placeholder walls into real ones and closes the screen.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.AudioSystem;
using Moonfrost.CameraService;
using Moonfrost.Common;
using Moonfrost.UI.Components;
using Moonfrost.Configurations;
using Moonfrost.Input;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Editing;
using Moonfrost.WorldMap.Editing.Buildings;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;
using Object = UnityEngine.Object;

namespace Moonfrost.UI.BuildMode.BuildingWalls
{
    public class BuildingWallsView : UIScreenView
    {
        [SerializeField] private UIScreenDefinition               _heightControlsScreenDefinition;
        [SerializeField] private UIScreenDefinition               _wallSkinListScreenDefinition;
        [SerializeField] private TextMeshProUGUI                  _heightText;
        [SerializeField] private BuildingCostView                 _buildingCostView;
        [SerializeField] private UIWallSkinViewer                 _selectedWallSkinViewer;
        [SerializeField] private LocalizedString                  _insufficientResourcesErrorText;

        private BuildModeWallGridSelector           _wallGridSelector;
        private BuildModeBuildWallTool              _buildWallTool;
        private GameObject                          _wallHandleGameObject;
        private BuildModeSessionTracker             _buildModeSessionTracker;
        private BuildModeWallSkinCostCalculator               _wallSkinCostCalculator;
        private UIManager                           _uiManager;
        private PlayerProfile                       _playerProfile;
        private InputManager                        _inputManager;
        private Map                                 _map;
        private int                                 _maxHeight;
        private UIScreenLoader                      _heightControlsScreenLoader;
        private WallSkin _wallSkin;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            _map          = ServiceLocator.Active.Get<MapLoader>().MapToUse;
            // Height is counted in whole wall sections, and integer division truncates: a grid 13
            // tiles tall with 4 tiles per wall side gives a limit of 3.
            _maxHeight    = _map.Data.MaxGrid.y / MapTransforms.NB_TERRAINS_TILE_PER_WALL_SIDE_Y;
            InitializeTools().Forget();
            _playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
            _uiManager     = ServiceLocator.Active.Get<UIManager>();

            // The loader is kept so that Close can unload the height-controls screen along with
            // this one.
            _heightControlsScreenLoader = _uiManager.LoadScreen(_heightControlsScreenDefinition);
        }

        /// <summary>
        /// Close expects InitializeTools to have finished, because it cleans up the selector and
        /// tool and releases the handle instance created there.
        /// </summary>
        public override void Close()
        {
            _wallGridSelector.CleanUp();
            _buildWallTool.CleanUp();
            Addressables.ReleaseInstance(_wallHandleGameObject);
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
                // Removing each handler before adding it keeps exactly one subscription however
                // many times OnEnable runs.
                _inputManager.BuildModeInputMap.OnMousePressAction   -= StartSelection;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction -= FinishSelection;
                _inputManager.BuildModeInputMap.OnMousePressAction   += StartSelection;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction += FinishSelection;
            }

            // The calculator only exists after InitializeTools, which subscribes on its own. This
            // branch restores the subscription when the view is enabled again after OnDisable
            // removed it.
            if (_wallSkinCostCalculator != null)
            {
                _wallSkinCostCalculator.OnCostsChanged -= OnCostsChanged;
                _wallSkinCostCalculator.OnCostsChanged += OnCostsChanged;
            }
        }

        private void OnDisable()
        {
            if (_inputManager != null)
            {
                _inputManager.BuildModeInputMap.OnMousePressAction   -= StartSelection;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction -= FinishSelection;
            }

            if (_wallSkinCostCalculator != null)
            {
                _wallSkinCostCalculator.OnCostsChanged -= OnCostsChanged;
            }
        }

        public void OnChangeHeight(int delta)
        {
            int newHeight = _wallGridSelector.Height;
            // Height stays between 1 and _maxHeight. At height 3 with a limit of 3, a delta of +1
            // keeps it at 3, and at height 1 a delta of -1 keeps it at 1.
            newHeight       = Mathf.Clamp(newHeight + delta, 1, _maxHeight);
            _wallGridSelector.SetHeight(newHeight);
            UpdateHeightText();
        }

        public void OnConfirm()
        {
            ConfirmWallBuilding().Forget();
        }

        public void OpenWallSkinList()
        {
            // SetSkin is passed as the callback, so a skin chosen in the list screen is applied
            // here before that screen closes.
            var payload = new BuildingWallSkinListPayload(SetSkin);
            _uiManager.LoadScreen(_wallSkinListScreenDefinition, payload);
        }

        public void SetSkin(WallSkin wallSkin)
        {
            _wallSkin = wallSkin;
            // The tool may not exist yet. InitializeTools later calls SetSkin itself with the
            // map's default skin.
            _buildWallTool?.SetWallSkin(wallSkin);
            if (_selectedWallSkinViewer != null) _selectedWallSkinViewer.RefreshView(wallSkin).Forget();
        }

        private void StartSelection()
        {
            _buildWallTool?.StartSelection();
        }

        private void FinishSelection()
        {
            _buildWallTool?.FinishSelection();
        }

        private async UniTask ConfirmWallBuilding()
        {
            var costs   = _wallSkinCostCalculator.GetTotalCosts();
            var state = BuildModeCostValidator.ValidateBuildCost(costs, _playerProfile.ToolInventory);
            // When resources are insufficient, nothing is consumed or placed and the method
            // returns. A localized notification is shown only if an error text is set.
            if (state == BuildModeCostValidator.ValidationState.InsufficientResources)
            {
                if (!_insufficientResourcesErrorText.IsEmpty)
                {
                    var error = await _insufficientResourcesErrorText.GetLocalizedStringAsync();
                    _uiManager.OpenGameplayNotification("BUILD_MODE_WALL_PAINT_ERROR", error);
                }
                return;
            }

            BuildModeCostValidator.ConsumeCost(costs, _playerProfile.ToolInventory);

            // The confirmation event carries the number of wall segments added and zero for its
            // other three counts. The walls-placed event is published only when at least one
            // segment was added.
            ServiceLocator.Active.Get<EventBus>().Publish(new GameEvent.BuildModeConfirmedEventArgs(_buildWallTool.WallSegmentsAddedCount, 0, 0, 0));
            if (_buildWallTool.WallSegmentsAddedCount > 0)
            {
                ServiceLocator.Active.Get<EventBus>().Publish(new GameEvent.BuildModeWallsPlacedEventArgs(_buildWallTool.WallSegmentsAddedCount));
            }

            // The placeholder segments are copied into a new list before ClearPlaceholderWalls
            // runs, so the set the player saw is the set that gets built and recorded in the
            // session tracker.
            var wallSegmentsToPlace   = new List<DataWallSegment>(_map.Walls.GridPlaceholderWall.GetAllSegments());
            await _buildWallTool.ClearPlaceholderWalls();
            await _map.Walls.AddWallEntitySegments(wallSegmentsToPlace.ToArray());
            _buildModeSessionTracker.AddWallsPlaced(wallSegmentsToPlace);

            Close();
        }

        private void UpdateHeightText()
        {
            if (_heightText != null && _wallGridSelector != null)
            {
                _heightText.text = _wallGridSelector.Height.ToString();
            }
        }

        private async UniTask InitializeTools()
        {
            var mapDataLoaderService  =  ServiceLocator.Active.Get<MapDataLoaderService>();
            var cameraInputTargeting  =  ServiceLocator.Active.Get<CameraSystem>().Targeting;
            var physicsConfigService  =  ServiceLocator.Active.Get<PhysicsConfigService>();
            var buildModeService      =  ServiceLocator.Active.Get<BuildModeService>();
            var wallConfig            =  buildModeService.BuildConfig.BuildWallsConfig;
            var audioConfig           =  buildModeService.BuildConfig.BuildModeAudioConfig;
            var editorSelectorOptions =  buildModeService.SelectorOptions;
            var audioManager          =  ServiceLocator.Active.Get<AudioManager>();
            _buildModeSessionTracker  =  buildModeService.SessionTracker;

            // The handle prefab is instantiated through Addressables, which is why Close releases
            // it with Addressables.ReleaseInstance.
            _wallHandleGameObject = await Addressables.InstantiateAsync(wallConfig.HandlePrefab);
            BuildModeWallHandle handle = _wallHandleGameObject.GetComponent<BuildModeWallHandle>();
            // The calculator is created first because the build tool takes it, and the cost view
            // binds to that same instance.
            _wallSkinCostCalculator = new BuildModeWallSkinCostCalculator(mapDataLoaderService.WallSkinAccessor);
            _wallGridSelector = new BuildModeWallGridSelector(cameraInputTargeting, handle, editorSelectorOptions, wallConfig, physicsConfigService.MaskLayers.maskWallBuilding);
            _buildWallTool    = new BuildModeBuildWallTool(_map.Walls, _wallGridSelector, audioManager, audioConfig, _wallSkinCostCalculator);
            _buildingCostView.SetCost(_wallSkinCostCalculator);
            // The subscription is made here because OnEnable may already have run while the
            // calculator was still null.
            _wallSkinCostCalculator.OnCostsChanged -= OnCostsChanged;
            _wallSkinCostCalculator.OnCostsChanged += OnCostsChanged;

            // The default skin goes through SetSkin, so the tool and the skin viewer are set the
            // same way as for a user's choice. The height text is refreshed only now that the
            // selector exists.
            var wallSkin = await _map.Walls.LoadWallSkin(_map.Walls.WallSkinConfig.DefaultSkinId);
            SetSkin(wallSkin);
            UpdateHeightText();
        }

        private void OnCostsChanged()
        {
            if (_buildingCostView != null) _buildingCostView.RefreshCosts();
        }

        private void Update()
        {
            // The selector is updated every frame once InitializeTools has created it.
            if (_wallGridSelector != null)
            {
                _wallGridSelector.UpdateSelector();
            }
        }
    }
}
