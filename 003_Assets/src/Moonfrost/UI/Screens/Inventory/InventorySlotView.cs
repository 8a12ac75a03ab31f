using System;

namespace Moonfrost.UI.Screens.Inventory
{
    /// <summary>An inventory or gear slot view: clicking it activates the slot.</summary>
    public class InventorySlotView : ItemSlotView
    {
        public event Action<InventorySlotView> OnActivated = slotView => { };

        protected override void Awake()
        {
            base.Awake();
            // Activate ignores its argument and re-raises the click as OnActivated, typed as this
            // view.
            OnClicked -= Activate;
            OnClicked += Activate;
        }

        private void Activate(ItemSlotView slotView)
        {
            OnActivated(this);
        }
    }
}
