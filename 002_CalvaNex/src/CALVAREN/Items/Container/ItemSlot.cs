/*
 * Holds one item stack with its per-slot state and optional fuel and charge sources, and saves it
 * to and restores it from an ItemSlotModel. Quantity changes, SetItem and Clear raise OnChanged,
 * but setting a provider does not. Restoring awaits the item loader, resets the state, replays the
 * saved entries into the slot and the definition, and calls SetItem last.
 */
using System;
using System.Linq;
using CALVAREN.Items.Data;
using CALVAREN.Serialisation;
using CALVAREN.Serialisation.Helpers;
using Cysharp.Threading.Tasks;

namespace CALVAREN.Items.Container
{
    /// <summary>
    /// One stack of an item (or nothing) in an inventory or equipment place.
    /// </summary>
    public class ItemSlot : IModelSerializable<ItemSlotModel>
    {
        private ItemAccessor _definition;
        private int _quantity;
        private ItemSlotAdditionalData _additionalData = new ItemSlotAdditionalData();

        public event Action OnChanged;

        public ItemAccessor Definition => _definition;

        public string ItemId => _definition?.Id;

        public ItemSlotAdditionalData AdditionalData => _additionalData;

        public IFuelProvider FuelProvider { get; private set; }

        public IChargeProvider ChargeProvider { get; private set; }

        public int Quantity
        {
            get => _quantity;
            set
            {
                _quantity = value;
                OnChanged?.Invoke();
            }
        }

        /// <summary>
        /// A slot with an item but a zero or negative quantity also counts as empty, and it is
        /// saved with an empty id.
        /// </summary>
        public bool IsEmpty => _definition == null || _quantity <= 0;

        /// <summary>
        /// How many more of the held item fit in this slot; a stack size of 0 means no limit.
        /// </summary>
        public int AvailableSpace
        {
            get
            {
                if (IsEmpty || !_definition.IsStackable)
                {
                    return 0;
                }

                // An unlimited stack reports the room left before int.MaxValue, so quantity plus
                // AvailableSpace cannot overflow.
                if (_definition.MaxStackSize == 0)
                {
                    return int.MaxValue - _quantity;
                }

                // With a maximum of 20 and 15 held, this gives 5. A quantity already above the
                // maximum gives 0, not a negative value.
                return Math.Max(_definition.MaxStackSize - _quantity, 0);
            }
        }

        public void SetItem(ItemAccessor item, int quantity)
        {
            _definition = item;
            _quantity = quantity;
            OnChanged?.Invoke();
        }

        public void Clear()
        {
            _definition = null;
            _quantity = 0;
            _additionalData.Clear();
            FuelProvider = null;
            ChargeProvider = null;
            OnChanged?.Invoke();
        }

        public void SetFuelProvider(IFuelProvider fuelProvider)
        {
            FuelProvider = fuelProvider;
        }

        public void SetChargeProvider(IChargeProvider chargeProvider)
        {
            ChargeProvider = chargeProvider;
        }

        public ItemSlotModel GetSerializableModel()
        {
            return new ItemSlotModel
            {
                itemId = IsEmpty ? string.Empty : _definition.Id,
                quantity = IsEmpty ? 0 : _quantity,
                additionalData = _additionalData.items
                    .Select(entry => new DictionaryStringStringItem(entry.key, entry.value)).ToArray()
            };
        }

        public async UniTask DeserializeFromModel(ItemSlotModel model, IItemAccessorLoader<ItemAccessor> itemAccessorLoader)
        {
            ItemAccessor item = null;
            // A missing model, an empty id or a non-positive quantity skips the loader, and the
            // method then ends in Clear.
            if (model != null && !string.IsNullOrEmpty(model.itemId) && model.quantity > 0)
            {
                item = await itemAccessorLoader.GetItemAccessor(model.itemId);
            }

            // This state is reset before the saved entries are replayed, so nothing from a
            // previous item mixes in. The providers are not saved and have to be set again.
            _additionalData.Clear();
            FuelProvider = null;
            ChargeProvider = null;
            if (item == null)
            {
                Clear();
                return;
            }

            if (model.additionalData != null)
            {
                foreach (var entry in model.additionalData)
                {
                    _additionalData.Add(entry.key, entry.value);
                    // The item's components and views read this state from the definition's property of the same key.
                    item.AdditionalData?.GetProperty(entry.key)?.CustomItemProperty.DeserializeCustom(entry.value);
                }
            }

            // SetItem comes last so that OnChanged listeners see the restored data.
            SetItem(item, model.quantity);
        }
    }
}
