/*
 * Lists decoration items from the build-mode inventory as slot views and starts placing one when
 * it is clicked. UpdateView copies a range of inventory slots into _fullInventorySlots.
 * SetDecorationsCategory then filters that copy by decoration category, and UpdateSlotViewPanel
 * builds or reuses one slot view per match. Initialize runs this sequence once, and OnEnable
 * repeats it on later activations. The inventory and build-mode toggle keys, like back, close the
 * view.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Container;
using Moonfrost.Input;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost.UI.BuildMode
{
    public class DecorationItemSelectionView : UIScreenView, IFilterableCategoryContainer
    {
        [SerializeField] private Transform _inventorySlotViewParent;
        [SerializeField, Tooltip("Slot prefab for inventory")] private ItemSlotView _slotViewPrefabInventory;
        [SerializeField, MFAttributes.StaticDataId("Moonfrost.DecorationsCategory")] private string _decorationsCategoryAll;
        [SerializeField] private GameObject _emptyInventoryHintText;
        
        private ItemSlotView _selectedSlot;

        private InputManager _inputManager;
        private BuildModeService _buildModeService;
        private ItemDataService _itemDataService;
        
        /// <summary>
        /// Set at the end of Initialize; until then OnEnable does nothing, because the services it
        /// uses are not yet resolved.
        /// </summary>
        private bool _initialised;
        /// <summary>
        /// Unfiltered snapshot of the inventory range; each category change filters this list
        /// rather than reading the inventory again.
        /// </summary>
        private List<ItemSlot> _fullInventorySlots;
        private List<ItemSlotView> _inventorySlots = new List<ItemSlotView>();
        
        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            
            _inputManager = ServiceLocator.Active.Get<InputManager>();
            _buildModeService = ServiceLocator.Active.Get<BuildModeService>();
            _itemDataService = ServiceLocator.Active.Get<ItemDataService>();
            
            SetupHotkeys();
            UpdateView();
            SetDecorationsCategory(_decorationsCategoryAll);

            _initialised = true;
        }

        /// <summary>
        /// Both keys go to the same close handler; removing before adding keeps one subscription
        /// when this is called again from OnEnable.
        /// </summary>
        private void SetupHotkeys()
        {
            _inputManager.UIInputMap.OnOpenInventoryAction -= OnOpenInventoryAction;
            _inputManager.UIInputMap.OnOpenInventoryAction += OnOpenInventoryAction;
            
            _inputManager.UIInputMap.OnToggleBuildModeAction -= OnOpenInventoryAction;
            _inputManager.UIInputMap.OnToggleBuildModeAction += OnOpenInventoryAction;
        }

        private void UpdateView()
        {
            // Outside build mode the range starts just past the hotbar, so hotbar slots are left
            // out. For example, with MaxInventoryIndex 9 and inventory Size 40 it reads slots 10
            // to 39, while in build mode it reads 0 to 39.
            var minIndex = ServiceLocator.Active.Get<PlayerProfile>().Hotbar.MaxInventoryIndex + 1;
            var maxIndex = _buildModeService.Inventory.Size - 1;
            if (_buildModeService.isInBuildMode)
            {
                // We're in build mode.
                minIndex = 0;
            }

            ItemSlot[] itemSlots = _buildModeService.Inventory.GetItemSlotRange(minIndex, maxIndex);
            if (itemSlots != null)
            {
                // The list is never left null, which SetDecorationsCategory needs because it
                // enumerates it; UpdateView must therefore run before it.
                _fullInventorySlots = new List<ItemSlot>(itemSlots);
            }
            else
            {
                _fullInventorySlots = new List<ItemSlot>();
            }

            _emptyInventoryHintText?.SetActive(itemSlots == null || itemSlots.Length < 1);
        }

        private void UpdateSlotViewPanel(List<ItemSlot> dataSource)
        {
            var i = 0;

            // Views are matched to data by index: existing ones are reused, and only the shortfall
            // is instantiated, with click and hover handlers attached once at creation.
            foreach (ItemSlot slot in dataSource)
            {
                ItemSlotView itemSlotView;
                if (_inventorySlots.Count > i)
                {
                    itemSlotView = _inventorySlots[i];
                }
                else
                {
                    itemSlotView = Instantiate(_slotViewPrefabInventory, _inventorySlotViewParent, false);
                    itemSlotView.OnClicked += OnSlotViewClicked;
                    itemSlotView.OnHovered += OnSlotViewSelected;
                    _inventorySlots.Add(itemSlotView);
                }

                itemSlotView.SetItem(slot);
                i++;
            }

            // Surplus views are destroyed from the end; for example, five views and three slots
            // reuse views 0 to 2, then destroy 4 and 3.
            while (i < _inventorySlots.Count)
            {
                var j = _inventorySlots.Count - 1;
                Destroy(_inventorySlots[j].gameObject);
                _inventorySlots.RemoveAt(j);
            }
        }

        public void SetDecorationsCategory(string category)
        {
            var filteredCollection = new List<ItemSlot>();
            foreach (ItemSlot itemSlot in _fullInventorySlots)
            {
                var client = itemSlot?.Definition as ClientItemAccessor;
                // Only slots whose definition is a ClientItemAccessor carrying decoration data are
                // listed; null slots fall out through the null-conditional.
                if (client?.Decoration != null)
                {
                    // Null/empty category represents "all"
                    if (string.IsNullOrEmpty(category)
                        || category.Equals(_decorationsCategoryAll)
                        || (client.Decoration.DecorationsCategory != null && client.Decoration.DecorationsCategory.Name == category))
                    {
                        filteredCollection.Add(itemSlot);
                    }    
                }
            }

            UpdateSlotViewPanel(filteredCollection);
        }
        
        private void OnEnable()
        {
            if (!_initialised)
            {
                return;
            }
            
            UpdateView();
            SetDecorationsCategory(_decorationsCategoryAll);
            SetupHotkeys();
        }
        
        private void OnDisable()
        {
            _inputManager.UIInputMap.OnOpenInventoryAction -= OnOpenInventoryAction;
            _inputManager.UIInputMap.OnToggleBuildModeAction -= OnOpenInventoryAction;
        }

        public override void Close()
        {
            base.Close();
            
            _inputManager.UIInputMap.OnOpenInventoryAction -= OnOpenInventoryAction;
        }

        public void OnPlaceClicked()
        {
            // Placing needs a slot picked by hovering or clicking first.
            if (_selectedSlot == null)
            {
                return;
            }

            ActivatePlacement().Forget();
        }

        public override bool OnBackPressed()
        {
            OnOpenInventoryAction();
            
            return true;
        }
        
        private void OnOpenInventoryAction()
        {
            Close();
        }

        private void OnSlotViewSelected(ItemSlotView slotView)
        {
            // Hovering a new slot unselects the previous one before recording the new one.
            if (_selectedSlot != null)
            {
                OnSlotViewDeselected(_selectedSlot);
            }

            _selectedSlot = slotView;
        }

        private void OnSlotViewDeselected(ItemSlotView slotView)
        {
            if (slotView == _selectedSlot)
            {
                _selectedSlot.SetSelected(false);
                _selectedSlot = null;
            }
        }

        private void OnSlotViewClicked(ItemSlotView slotView)
        {
            _selectedSlot = slotView;
            
            // A click both selects and starts placement at once, without a separate Place press.
            ActivatePlacement().Forget();
        }

        private async UniTaskVoid ActivatePlacement()
        {
            // The item id is read from _selectedSlot before the await, so a selection change while
            // waiting does not change which item this run places.
            var itemAccessor = await _itemDataService.GetItemAccessor(_selectedSlot.CurrentItem.ItemId);
            _buildModeService.PlaceItemTool.SetItemDefinition(itemAccessor);
            
            // The placement controls screen loaded here is handed to EnterPlacementMode along with
            // the tool's new item.
            var toolbar = Services.ServiceLocator.Active.Get<UIManager>().LoadScreen(_buildModeService.BuildConfig.PlacementControlsHostScreen);
            _buildModeService.EnterPlacementMode(toolbar);
        }
    }
}
