/*
 * Gates an equippable tool's use on having enough of one fuel item in the player's tool inventory,
 * and deducts that fuel after a use. The fuel total is recounted by summing matching slots and
 * cached; the cache is refreshed in CanBeUsed, IsUseValid, after consumption and when fuel enters
 * the inventory, and each change fires ChargeChangedHandler so listeners bound through IBinding
 * can update. A use runs in order: PreUse clears the consume flag, IsUseValid rejects when fuel is
 * short, Use sets the flag, and PostUse spends the fuel. Equipping the owner registers this
 * component as the fuel provider of the slot holding it.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Services;
using Moonfrost.UI;
using UnityEngine;
using Moonfrost.PlayerData;
using CALVAREN.Items.Container;
using CALVAREN.Items.Data;

namespace Moonfrost.Items.Components
{
    public class FuelConsumeComponent : ItemComponent<EquippableItem, ITarget>, IFuelProvider, IBinding, IDefinitiveItemComponent
    {
        private const string NOTIFICATION_TYPEID = "fuel_insuficient";

        [SerializeField]
        private FuelConsumeData _fuelConsumeData;
        /// <summary>
        /// Resolved in Initialise; while it is null, GetCurrentFuel reports 0 fuel.
        /// </summary>
        private PlayerProfile m_profile;

        [SerializeField]
        private Animator _targetAnimator;

        /// <summary>
        /// Last known fuel total, compared with a fresh count so ChargeChangedHandler fires only
        /// when the total actually changes.
        /// </summary>
        private int _cachedFuelValue;
        /// <summary>
        /// Set by Use and cleared by PreUse and after a full deduction; PostUse spends fuel only
        /// while it is true.
        /// </summary>
        private bool _isAllowedToConsume;
        /// <summary>
        /// Suppresses repeated notifications until ResetNotificationFlag clears it one frame later.
        /// </summary>
        private bool _shownNotification = false;

        int IFuelProvider.Value => _cachedFuelValue;
        public string ComponentName => "FuelConsumeComponent";

        public override void Initialise()
        {
            base.Initialise();

            m_profile = ServiceLocator.Active.Get<PlayerProfile>();
            _cachedFuelValue = GetCurrentFuel();

            if (m_profile != null)
            {
                // Keeps the cached total current when fuel is picked up between uses.
                m_profile.ToolInventory.OnItemAddedToInventory += OnItemAddedInventory;
            }

            _owner.OnEquipped += () => OnEquipped();
        }

        public override bool PreUse(IItemUser user)
        {
            // Cleared at the start of every use so the flag from an earlier use cannot make this
            // one spend fuel.
            _isAllowedToConsume = false;
            return base.PreUse(user);
        }

        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            int currentFuelValue = GetCurrentFuel();
            if (currentFuelValue != _cachedFuelValue)
            {
                _cachedFuelValue = currentFuelValue;
                ChargeChangedHandler?.Invoke();
            }

            return base.CanBeUsed(user, target);
        }

        public override bool IsUseValid(IItemUser user, ITarget target)
        {
            int currentFuelValue = GetCurrentFuel();
            if (currentFuelValue != _cachedFuelValue)
            {
                _cachedFuelValue = currentFuelValue;
                ChargeChangedHandler?.Invoke();
            }
            // Example: with ConsumptionPerUse 5 and 3 fuel, the use is marked unsuccessful, the
            // notification opens once, and the method returns false without asking the base class.
            if (_cachedFuelValue < _fuelConsumeData.ConsumptionPerUse)
            {
                _owner.MarkUseAsSuccessful(false);
                if (!_shownNotification)
                {
                    _shownNotification = true;
                    ResetNotificationFlag().Forget();
                    ServiceLocator.Active.Get<UIManager>().OpenGameplayNotification(NOTIFICATION_TYPEID, "Must have enough Biofuel in your inventory");
                }
            }
            return _cachedFuelValue >= _fuelConsumeData.ConsumptionPerUse && base.IsUseValid(user, target);
        }

        private int GetCurrentFuel()
        {
            if (m_profile == null)
            {
                return 0;
            }

            int currentFuelQuantity = 0;
            // Counts every slot holding the fuel item, so stacks of 4 and 7 give 11.
            foreach (ItemSlot itemSlot in m_profile.ToolInventory.Content)
            {
                if (itemSlot.Definition?.Id == _fuelConsumeData.FuelId && itemSlot.Quantity > 0)
                {
                    currentFuelQuantity += itemSlot.Quantity;
                }
            }

            if (_targetAnimator != null)
            {
                // The animator flag tracks whether the current total covers one more use.
                _targetAnimator?.SetBool("toolHasFuel", currentFuelQuantity >= _fuelConsumeData.ConsumptionPerUse);
            }
            return currentFuelQuantity;
        }

        protected override void Use(IItemUser user, ITarget target)
        {
            base.Use(user, target);
            // With ConsumeFuelOnFail set, fuel is spent even when the owner reports the use as
            // failed.
            if (_fuelConsumeData.ConsumeFuelOnFail || _owner.GetUseResult())
            {
                _isAllowedToConsume = true;
            }
        }

        public override void PostUse()
        {
            // Fuel is spent only when this component allowed it and the owner's ShouldConsumeFuel
            // agrees.
            if (!_isAllowedToConsume || !_owner.ShouldConsumeFuel())
            {
                return;
            }

            int fuelToConsume = _fuelConsumeData.ConsumptionPerUse;

            // Drains matching slots in inventory order: needing 5 from stacks of 3 and 7 takes 3
            // then 2, leaving 0 and 5.
            foreach (ItemSlot itemSlot in m_profile.ToolInventory.Content)
            {
                if (itemSlot.Definition?.Id == _fuelConsumeData.FuelId && itemSlot.Quantity > 0)
                {
                    int consumedFuel = Mathf.Min(itemSlot.Quantity, fuelToConsume);
                    itemSlot.Quantity -= consumedFuel;
                    fuelToConsume -= consumedFuel;

                    // Once the full amount is taken, the flag is cleared, the cache is recounted
                    // and listeners are notified, and the method returns before base.PostUse; only
                    // when the slots run out first does the loop end and base.PostUse run.
                    if (fuelToConsume <= 0)
                    {
                        _isAllowedToConsume = false;
                        _cachedFuelValue = GetCurrentFuel();
                        ChargeChangedHandler?.Invoke();
                        return;
                    }
                }
            }

            base.PostUse();
        }

        private async UniTaskVoid ResetNotificationFlag()
        {
            // Waits one frame, so at most one notification opens per frame.
            await UniTask.Yield();
            _shownNotification = false;
        }

        void IBinding.Subscribe(System.Action handler)
        {
            // Removing first keeps a handler from being subscribed twice.
            ChargeChangedHandler -= handler;
            ChargeChangedHandler += handler;
        }

        void IBinding.Unsubscribe(System.Action handler)
        {
            ChargeChangedHandler -= handler;
        }

        private void OnEquipped()
        {
            // The null-conditional skips registration when the item is in no slot.
            _owner.ContainingSlot?.SetFuelProvider(this);
        }

        private void OnItemAddedInventory(ItemAccessor item, int quantity)
        {
            // Additions of other items leave the cache and listeners untouched.
            if (item.Id == _fuelConsumeData.FuelId)
            {
                _cachedFuelValue = GetCurrentFuel();
                ChargeChangedHandler?.Invoke();
            }
        }

        /// <summary>
        /// Starts as a no-op delegate; IBinding.Subscribe and Unsubscribe add and remove handlers
        /// on it.
        /// </summary>
        protected System.Action ChargeChangedHandler = () => { };

        // IDefinitiveItemComponent implementation
        public ICustomItemProperty GetPropertyDefinition()
        {
            return _fuelConsumeData;
        }

        public void ApplyProperty(ICustomItemProperty property)
        {
            // Replaces the fuel settings outright; the cast throws if the property is not
            // FuelConsumeData.
            _fuelConsumeData = (FuelConsumeData)property;
        }
    }
}
