/*
 * Drives in-game placement of decorations in build mode, in two modes. In one, an existing world
 * item is moved after SetItem picks it up, and _originalContainer holds where it came from. In the
 * other, a new item is placed from the host inventory after SetItemDefinition, and
 * _originalContainer stays null. While enabled, build-mode input is wired to the inherited click
 * and rotation handlers and to the local cancel and delete handlers. Each exit path clears
 * _originalContainer, and whether it was still set decides if the item returns to its old spot,
 * goes back to the inventory, or is consumed from it.
 */
using Moonfrost.AudioSystem;
using Moonfrost.Input;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData.Data;
using Moonfrost.Services.Gameplay;
using CALVAREN;
using CALVAREN.Items.Data;
using CALVAREN.PlayerData;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Services;

namespace Moonfrost.WorldMap.Editing
{
    public class GameplayPlaceItemTool : MapEditorPlaceItemTool
    {
        /// <summary>
        /// Inventory that supplies new items, is charged one per new placement, and receives items
        /// that are stored or deleted.
        /// </summary>
        private Inventory _hostInventory;
        /// <summary>
        /// Non-null only while an existing world item is being moved; it is the container the item
        /// was picked up from.
        /// </summary>
        private IContainer _originalContainer;
        private BuildModeService _buildModeService;
        private EventBus _eventBus;
        protected EnumRotation _originalRotation;
        private AudioManager _audioManagerCache;
        private InputManager _inputManager;

        /// <summary>
        /// Looked up from the active ServiceLocator on first use and cached afterwards.
        /// </summary>
        private AudioManager _audioManager
        {
            get
            {
                if (_audioManagerCache == null)
                {
                    _audioManagerCache = ServiceLocator.Active.Get<AudioManager>();
                }

                return _audioManagerCache;
            }
        }

        public bool RotatingAllowed => _previewItem != null && _previewItem.Puppet.CanRotate;

        public GameplayPlaceItemTool(BuildModeService buildModeService, EventBus eventBus, Inventory hostInventory,
            InputManager inputManager, IItemPlacementAreaSelector terrainSelector)
            : base(null, terrainSelector)
        {
            _buildModeService = buildModeService;
            _eventBus = eventBus;
            _hostInventory = hostInventory;
        }

        /// <summary>
        /// Subscribes first and then keeps the manager, so the parameterless Disable can later
        /// unsubscribe from the same instance.
        /// </summary>
        public void Enable(InputManager inputManager)
        {
            Subscribe(inputManager);

            _inputManager = inputManager;
        }

        private void Disable()
        {
            if (_inputManager != null)
            {
                Disable(_inputManager);
                _inputManager = null;
            }
        }

        /// <summary>
        /// Besides unsubscribing, Reset returns a moved item to its original container, or to the
        /// inventory if that spot no longer fits, and clears the selection.
        /// </summary>
        public void Disable(InputManager inputManager)
        {
            Unsubscribe(inputManager);
            Reset();
            _originalContainer = null;
        }

        protected override bool CanPlaceItem()
        {
            // Moving an existing item needs no stock, but a new placement needs at least one of
            // the selected item in the inventory; otherwise ExecuteOnDown falls through to
            // PlacementFailed.
            if (_originalContainer == null && _hostInventory.GetItemQuantityInInventory(_selectedItem.Id) < 1)
            {
                return false;
            }

            return base.CanPlaceItem();
        }

        public void SetItem(StaticItem item)
        {
            _selectedItem = item.Definition;
            _previewItem = item;
            _itemRotation = item.Rotation;
            _originalRotation = item.Rotation;
            // Recorded before Pickup so that Reset can later put the item back where it was.
            _originalContainer = item.Container;

            item.Pickup();

            _decorationSelector.SetSelectedItem(_previewItem);
            _audioManager.PlaySFX(_buildModeService.BuildConfig.BuildModeAudioConfig.ItemSelectedSFX);
        }

        protected override StaticItem PlaceItem(IContainer ground)
        {
            StaticItem staticItem = base.PlaceItem(ground);
            PlayPlacementSfx();

            // For a move, _originalContainer is cleared before OnCancelled so Reset does not place
            // a second copy back at the original spot, and no inventory stock is consumed.
            if (_originalContainer != null)
            {
                _originalContainer = null;
                OnCancelled();
                return staticItem;
            }

            // Consume the item from the inventory.
            _hostInventory.ConsumeItem(_selectedItem, 1);
            _eventBus.Publish(new GameEvent.ItemPlacedEventArgs(staticItem));

            // Placement mode stays open for repeated placements until the stock reaches zero.
            if (_hostInventory.GetItemQuantityInInventory(_selectedItem.Id) < 1)
            {
                OnCancelled();
            }

            return staticItem;
        }

        private void PlayPlacementSfx()
        {
            if (_selectedItem == null)
            {
                return;
            }

            // A per-decoration sound override takes precedence over the material and size lookup.
            if (!System.String.IsNullOrEmpty(_selectedItem.Decoration?.AudioSfxConfigOverride))
            {
                _audioManager.PlaySFX(_selectedItem.Decoration.AudioSfxConfigOverride);
                return;
            }

            var placementSfx = _buildModeService.BuildConfig.BuildModeAudioConfig.GetItemPlacedSFX(
                _selectedItem.Decoration?.MaterialTag,
                _selectedItem.Decoration?.SizeTag
            );
            _audioManager.PlaySFX(placementSfx);
        }

        private void Subscribe(InputManager inputManager)
        {
            // Removing the handlers first means that calling Enable twice does not register each
            // handler twice.
            Unsubscribe(inputManager);

            inputManager.BuildModeInputMap.OnMouseClickAction += ExecuteOnDown;
            inputManager.BuildModeInputMap.OnCancelAction += OnCancelled;
            inputManager.BuildModeInputMap.OnRotateItemAction += SelectNextRotation;
            inputManager.BuildModeInputMap.OnDeleteAction += OnDeleteAction;
        }

        public override void SetItemRotation(EnumRotation itemRotation)
        {
            base.SetItemRotation(itemRotation);
            _audioManager.PlaySFX(_buildModeService.BuildConfig.BuildModeAudioConfig.ItemRotatedSFX);
        }

        private void Unsubscribe(InputManager inputManager)
        {
            inputManager.BuildModeInputMap.OnMouseClickAction -= ExecuteOnDown;
            inputManager.BuildModeInputMap.OnCancelAction -= OnCancelled;
            inputManager.BuildModeInputMap.OnRotateItemAction -= SelectNextRotation;
            inputManager.BuildModeInputMap.OnDeleteAction -= OnDeleteAction;
        }

        protected override void PlacementFailed()
        {
            base.PlacementFailed();
            _audioManager.PlaySFX(_buildModeService.BuildConfig.BuildModeAudioConfig.InvalidPlacementSFX);
        }

        public void RotateAction()
        {
            SelectNextRotation();
        }

        private void OnDeleteAction()
        {
            // Deleting a moved item publishes a removal and returns one to the inventory. Deleting
            // during a new placement only exits placement mode and leaves the stock untouched.
            if (_originalContainer != null)
            {
                _eventBus.Publish(new GameEvent.ItemRemovedEventArgs(_previewItem));
                _hostInventory.GenerateItem(_selectedItem, 1);
                _originalContainer = null;
                _audioManager.PlaySFX(_buildModeService.BuildConfig.BuildModeAudioConfig.ItemStoredSFX);

                OnCancelled();
                return;
            }

            OnCancelled();
        }

        /// <summary>
        /// Store item back in the player's inventory this is for existing items. Used by the drop item widget.
        /// </summary>
        public void Store()
        {
            // Only a moved item is returned to the inventory; a new placement took nothing from
            // it, so nothing is given back.
            if (_originalContainer != null)
            {
                _hostInventory.GenerateItem(_selectedItem, 1);
                _originalContainer = null;
            }

            _decorationSelector.SetSelectedItem(null);
            _buildModeService.ExitPlacementMode();
        }

        private void Reset()
        {
            if (_originalContainer != null)
            {
                // Tests the original container with the shape rotated to the original rotation; if
                // the spot is now taken, the item goes to the inventory instead of being lost.
                if (!_originalContainer.CanAcceptShape(_selectedItem.AreaShape.Rotate(_originalRotation)))
                {
                    _hostInventory.GenerateItem(_selectedItem, 1);
                }
                else
                {
                    StaticItem newInstance = _previewItem.Definition.GetInstanceForWorld(null);
                    newInstance.SetRotation(_originalRotation);
                    _originalContainer.Place(newInstance);
                }
            }

            _originalContainer = null;
            _decorationSelector.SetSelectedItem(null);
            _selectedItem = null;
        }

        private void OnCancelled()
        {
            Reset();
            _buildModeService.ExitPlacementMode();
        }
    }
}
