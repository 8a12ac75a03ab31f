/*
 * Lets a click on a placed decoration hand that item to placement mode. While the area selector
 * object is inactive, a build-mode mouse click raycasts under the cursor. A hit on an item with a
 * decoration definition then goes to the place-item tool, the area selector is shown, the
 * placement controls screen is loaded and placement mode begins. Showing the area selector makes
 * isActive false, so later clicks are ignored until it is hidden again.
 */
using Moonfrost.CameraService;
using Moonfrost.Input;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.UI;
using Moonfrost.WorldMap.Components;
using UnityEngine;
using Moonfrost.Services;
using Object = UnityEngine.Object;
using Moonfrost.Services.Gameplay;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeStaticItemSelector : MonoBehaviour
    {
        private LayerMask _selectionMask;
        private CameraSystem _cameraSystem;
        private BuildModeService _buildModeService;
        private ItemDataService _itemDataService;
        private InputManager _inputManager;

        private MapEditorSelectorOptions _selectorOptions;

        private void Awake()
        {
            _cameraSystem = ServiceLocator.Active.Get<CameraSystem>();
            _buildModeService = ServiceLocator.Active.Get<BuildModeService>();
            _itemDataService = ServiceLocator.Active.Get<ItemDataService>();
            _inputManager = ServiceLocator.Active.Get<InputManager>();
        }

        /// <summary>
        /// Depends on the area selector's active flag, not on this component's own state.
        /// </summary>
        private bool isActive => !_buildModeService.AreaSelectorGo.gameObject.activeSelf;

        public void Initialize(LayerMask placementMask, MapEditorSelectorOptions selectorOptions)
        {
            _selectionMask = placementMask;
            _selectorOptions = selectorOptions;
        }

        private void OnMouseClickAction()
        {
            if (!isActive)
                return;

            StaticItem item = FindItem();
            if (!item)
            {
                return;
            }

            _buildModeService.PlaceItemTool.SetItem(item);
            _buildModeService.AreaSelectorGo.gameObject.SetActive(true);
            UIScreenLoader uIScreenLoader = ServiceLocator.Active.Get<UIManager>().LoadScreen(_buildModeService.BuildConfig.PlacementControlsHostScreen, null);
            _buildModeService.EnterPlacementMode(uIScreenLoader);
        }

        private void Update()
        {
            if (!isActive)
                return;
        }

        /// <summary>
        /// Awake runs before OnEnable, so _inputManager is already set when the handler is
        /// subscribed.
        /// </summary>
        private void OnEnable()
        {
            _inputManager.BuildModeInputMap.OnMouseClickAction += OnMouseClickAction;
        }

        private void OnDisable()
        {
            _inputManager.BuildModeInputMap.OnMouseClickAction -= OnMouseClickAction;
        }

        private StaticItem FindItem()
        {
            // Uses the raw layer raycast, without BuildModeSelectorHelper's floor-height
            // filtering.
            if (!_cameraSystem.Targeting.FindByLayerUnderCursor(_selectionMask, out RaycastHit hitResult))
            {
                return null;
            }

            StaticItem newItem = hitResult.transform.GetComponentInParent<StaticItem>();
            // Only decorations qualify here, unlike the door-accepting multi selector; the Unity
            // bool check also rejects destroyed items.
            if (!newItem || newItem.Definition == null || newItem.Definition.Decoration == null)
            {
                return null;
            }
            return newItem;
        }
    }
}
