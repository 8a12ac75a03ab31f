/*
 * Runs the wall-painting build-mode screen, where the player picks a wall skin, makes selections
 * with mouse press and release, sees the running cost and confirms to pay and apply the skin.
 * Initialize gets the map and player profile, starts InitializeTools without awaiting it, and
 * opens a companion height-controls screen. InitializeTools builds the wall tile selector, the
 * paint tool and a cost calculator that the paint tool and cost view share, then loads the default
 * skin. Mouse input goes to the paint tool, cost changes refresh the cost view, and Close cleans
 * up both tools and unloads the height-controls screen.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.UI.BuildMode;
using Moonfrost.UI.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Editing;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

namespace Moonfrost.UI.Screens.BuildMode
{
    public class PaintingWallsView : UIScreenView
    {
        [SerializeField]
        private UIScreenDefinition _heightControlsScreenDefinition;
        [SerializeField]
        private UIScreenDefinition _wallSkinListScreenDefinition;
        [SerializeField]
        private UIWallSkinViewer _selectedWallSkinViewer;
        [SerializeField]
        private LocalizedString _insufficientResourcesErrorText;
        [SerializeField]
        private BuildingCostView _buildingCostView;

        /// <summary>
        /// These four are assigned in InitializeTools before its first await, so they exist once
        /// Initialize returns; the null checks below cover calls that come earlier, such as an
        /// OnEnable before Initialize.
        /// </summary>
        private BuildModeWallTileSelector _wallTileSelector;
        private BuildModePaintWallTool _paintWallTool;
        private BuildModeSessionTracker _buildModeSessionTracker;
        private BuildModeWallSkinCostCalculator _wallSkinCostCalculator;
        private WorldMap.Map _map;
        private PlayerProfile _playerProfile;
        private UIManager _uiManager;
        private Input.InputManager _inputManager;
        /// <summary>
        /// Last skin passed to SetSkin; null until the default skin has finished loading.
        /// </summary>
        private WallSkin _wallSkin;
        /// <summary>
        /// Opened in Initialize, unloaded and set to null in Close.
        /// </summary>
        private UIScreenLoader _heightControlsScreenLoader;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);

            _map = ServiceLocator.Active.Get<WorldMap.MapLoader>().MapToUse;
            _playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
            // Not awaited: the tools are built synchronously up to the default-skin load, which
            // completes later.
            InitializeTools().Forget();
            _uiManager = ServiceLocator.Active.Get<UIManager>();
            _heightControlsScreenLoader = _uiManager.LoadScreen(_heightControlsScreenDefinition);
        }

        public override void Close()
        {
            _wallTileSelector.CleanUp();
            _paintWallTool.CleanUp();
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
        /// Stores the skin and hands it to the paint tool; the viewer is optional and its refresh
        /// runs without being awaited.
        /// </summary>
        private void SetSkin(WallSkin wallSkin)
        {
            _wallSkin = wallSkin;
            _paintWallTool.SetWallSkin(wallSkin);

            if (_selectedWallSkinViewer != null)
            {
                _selectedWallSkinViewer.RefreshView(wallSkin).Forget();
            }
        }

        private void OnEnable()
        {
            _inputManager = ServiceLocator.Active.Get<Input.InputManager>();
            if (_inputManager != null)
            {
                // Removing before adding means each handler is attached once, however often the
                // view is enabled.
                _inputManager.BuildModeInputMap.OnMousePressAction -= StartSelection;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction -= FinishSelection;
                _inputManager.BuildModeInputMap.OnMousePressAction += StartSelection;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction += FinishSelection;
            }

            // Null on an enable that happens before InitializeTools has run; InitializeTools
            // subscribes on its own for that case.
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
                // Mirrors OnEnable, so a disabled screen ignores mouse input and cost updates.
                _inputManager.BuildModeInputMap.OnMousePressAction -= StartSelection;
                _inputManager.BuildModeInputMap.OnMouseReleaseAction -= FinishSelection;
            }

            if (_wallSkinCostCalculator != null)
            {
                _wallSkinCostCalculator.OnCostsChanged -= OnCostsChanged;
            }
        }

        // Called by hooked event
        public void OnConfirm()
        {
            ConfirmWallPainting().Forget();
        }

        private void StartSelection()
        {
            // Input can arrive before the tool exists.
            if (_paintWallTool != null)
            {
                _paintWallTool.StartSelection();
            }
        }

        private void FinishSelection()
        {
            if (_paintWallTool != null)
            {
                _paintWallTool.FinishSelection();
            }
        }

        public void OpenWallSkinList()
        {
            // Gives the skin list screen SetSkin as its callback through the payload.
            BuildingWallSkinListPayload listPayload = new BuildingWallSkinListPayload(SetSkin);
            _uiManager.LoadScreen(_wallSkinListScreenDefinition, listPayload);
        }

        private async UniTask ConfirmWallPainting()
        {
            Dictionary<string, int> totalCosts = _wallSkinCostCalculator.GetTotalCosts();
            // With insufficient resources nothing is consumed or painted and the screen stays
            // open; the notification shows only when its localized text is set.
            if(BuildModeCostValidator.ValidateBuildCost(totalCosts, _playerProfile.ToolInventory) == BuildModeCostValidator.ValidationState.InsufficientResources)
            {
                if (!_insufficientResourcesErrorText.IsEmpty)
                {
                    _uiManager.OpenGameplayNotification("BUILD_MODE_WALL_PAINT_ERROR", await _insufficientResourcesErrorText.GetLocalizedStringAsync());
                }
            }
            else
            {
                // Resources are taken and the calculator cleared before any wall is painted.
                BuildModeCostValidator.ConsumeCost(totalCosts, _playerProfile.ToolInventory);
                _wallSkinCostCalculator.ClearCosts();
                // The segments are copied before the placeholders are cleared, so each one's
                // position and skin are still available for painting.
                List<DataWallSegment> placeholderWallSegments = new List<DataWallSegment>(_map.Walls.GridPlaceholderWall.GetAllSegments());

                await _paintWallTool.ClearPlaceholderWalls();
                // One task per segment, run together: with three segments, three
                // SetSkinOnEntityWall calls start, and the screen closes only after all three
                // finish.
                UniTask[] paintingTasks = new UniTask[placeholderWallSegments.Count];
                for (int index = 0; index < placeholderWallSegments.Count; index++)
                {
                    DataWallSegment segment = placeholderWallSegments[index];
                    paintingTasks[index] = _map.Walls.SetSkinOnEntityWall(segment.Position, segment.WallSkin);
                }

                await UniTask.WhenAll(paintingTasks);
                Close();
            }
        }

        private void UpdateConfirmCost()
        {
            // The cost view is optional, and the paint tool may not exist yet.
            if ((_buildingCostView != null) && (_paintWallTool != null))
            {
                _buildingCostView.RefreshCosts();
            }
        }

        private async UniTask InitializeTools()
        {
            BuildModeService buildModeService = ServiceLocator.Active.Get<BuildModeService>();
            WorldMap.Data.MapDataLoaderService worldDataLoader = ServiceLocator.Active.Get<WorldMap.Data.MapDataLoaderService>();
            CameraService.CameraInputTargeting cameraInputTargeting = ServiceLocator.Active.Get<CameraService.CameraSystem>().Targeting;
            Configurations.PhysicsConfigService physicsConfigService = ServiceLocator.Active.Get<Configurations.PhysicsConfigService>();
            Services.Gameplay.BuildModeAudioConfig buildModeAudioConfig = buildModeService.BuildConfig.BuildModeAudioConfig;
            MapEditorSelectorOptions selectorOptions = buildModeService.SelectorOptions;
            AudioSystem.AudioManager audioManager = ServiceLocator.Active.Get<AudioSystem.AudioManager>();

            _buildModeSessionTracker = buildModeService.SessionTracker;
            // A single calculator is given to the paint tool and bound to the cost view through
            // SetCost.
            _wallSkinCostCalculator = new BuildModeWallSkinCostCalculator(worldDataLoader.WallSkinAccessor);
            _wallTileSelector = new BuildModeWallTileSelector(cameraInputTargeting, selectorOptions, physicsConfigService.MaskLayers.maskWalls,
                                                         _map.Walls, true);
            _paintWallTool = new BuildModePaintWallTool(_map.Walls, _wallTileSelector, audioManager, buildModeAudioConfig, _wallSkinCostCalculator, _buildModeSessionTracker);

            _buildingCostView.SetCost(_wallSkinCostCalculator);
            // Subscribes here as well because OnEnable may have run while the calculator was still
            // null; removing first prevents a double subscription when OnEnable has already
            // attached the handler.
            _wallSkinCostCalculator.OnCostsChanged -= OnCostsChanged;
            _wallSkinCostCalculator.OnCostsChanged += OnCostsChanged;

            // This is the only await; until it completes, no skin is set on the paint tool.
            WallSkin defaultWallSkin = await _map.Walls.LoadWallSkin(_map.Walls.WallSkinConfig.DefaultSkinId);
            SetSkin(defaultWallSkin);
        }

        private void OnCostsChanged()
        {
            UpdateConfirmCost();
        }
    }
}
