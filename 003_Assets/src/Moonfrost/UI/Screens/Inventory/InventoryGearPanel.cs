/*
 * Binds a character's Equipment to ten slot views, a worn and a cosmetic slot for each of head,
 * torso, legs, shoes and accessories, and funnels every view's activation into the single
 * OnSlotViewActivated event. UpdateGear can be called repeatedly to refresh all ten views from new
 * equipment data.
 */
using System;
using CALVAREN.Items;
using CALVAREN.Items.Container;
using CALVAREN.PlayerData;
using UnityEngine;

namespace Moonfrost.UI.Screens.Inventory
{
    public class InventoryGearPanel : MonoBehaviour
    {
        [SerializeField]
        private InventorySlotView _head;
        [SerializeField]
        private InventorySlotView _headCosmetics;
        [SerializeField]
        private InventorySlotView _torso;
        [SerializeField]
        private InventorySlotView _torsoCosmetics;
        [SerializeField]
        private InventorySlotView _legs;
        [SerializeField]
        private InventorySlotView _legsCosmetics;
        [SerializeField]
        private InventorySlotView _shoes;
        [SerializeField]
        private InventorySlotView _shoesCosmetics;
        [SerializeField]
        private InventorySlotView _accessories;
        [SerializeField]
        private InventorySlotView _accessoriesCosmetics;

        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check even when
        /// nothing subscribes.
        /// </summary>
        public event Action<InventorySlotView> OnSlotViewActivated = (InventorySlotView slotView) => { };

        public void UpdateGear(Equipment equipmentData)
        {
            SetupGearSlot(_head, equipmentData.Head);
            SetupGearSlot(_headCosmetics, equipmentData.HeadCosmetics);
            SetupGearSlot(_torso, equipmentData.Torso);
            SetupGearSlot(_torsoCosmetics, equipmentData.TorsoCosmetics);
            SetupGearSlot(_legs, equipmentData.Legs);
            SetupGearSlot(_legsCosmetics, equipmentData.LegsCosmetics);
            SetupGearSlot(_accessories, equipmentData.Accessories);
            SetupGearSlot(_accessoriesCosmetics, equipmentData.AccessoriesCosmetics);
            SetupGearSlot(_shoes, equipmentData.Shoes);
            SetupGearSlot(_shoesCosmetics, equipmentData.ShoesCosmetics);
        }

        private void SetupGearSlot(InventorySlotView view, ItemSlot slot)
        {
            view.SetItem(slot, 0);
            // Removing before adding keeps one subscription per view however often UpdateGear
            // runs, so one activation raises the panel event once.
            view.OnActivated -= HandleSlotViewActivated;
            view.OnActivated += HandleSlotViewActivated;
        }

        private void HandleSlotViewActivated(InventorySlotView slotView)
        {
            OnSlotViewActivated(slotView);
        }
    }
}
