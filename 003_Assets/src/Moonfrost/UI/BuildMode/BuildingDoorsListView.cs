/*
 * Shows every door the player may build in a selector grid and reports the pick through a callback
 * taken from a BuildingDoorsListViewPayload. Initialize reads the callback and starts LoadDoors,
 * which merges the always-unlocked and unlocked door ids and resolves each one to an item
 * accessor. It fills the grid once all of them are loaded. Choosing an item invokes the callback
 * and then closes the screen.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.Input;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.PlayerData.Goals;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.UI.BuildMode
{
    public class BuildingDoorsListView : UIScreenView
    {
        [SerializeField] private Components.UIItemSelectorGrid _itemSelectorGrid;
        
        private InputManager _inputManager;
        private System.Action<ClientItemAccessor> _onDoorSelected;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            
            // Without a matching payload the callback is null, so a selection only closes the
            // screen.
            if (screenLoader.DataDefinition is BuildingDoorsListViewPayload doorViewPayload)
                _onDoorSelected = doorViewPayload.OnDoorSelected;
            else
                _onDoorSelected = null;
            
            _inputManager = ServiceLocator.Active.Get<InputManager>();
            
            PlayerProfile playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
            ItemDataService itemDataService = ServiceLocator.Active.Get<ItemDataService>();
            AlwaysUnlockedList alwaysUnlockedList = playerProfile.AlwaysUnlockedList;
            UnlockingData unlockingData = playerProfile.UnlockingData;

            LoadDoors(itemDataService, alwaysUnlockedList, unlockingData).Forget();
        }

        public override void Close()
        {
            base.Close();
        }

        public override bool OnBackPressed()
        {
            Close();
            return true;
        }

        public void OnItemSelected(ClientItemAccessor clientItemAccessor)
        {
            _onDoorSelected?.Invoke(clientItemAccessor);
            Close();
        }

        private async UniTask LoadDoors(ItemDataService itemDataService, AlwaysUnlockedList alwaysUnlockedList, UnlockingData unlockingData)
        {
            // Capacity is the sum of both lists. Always-unlocked ids are appended first, and an id
            // that appears in both lists is added twice.
            List<string> doorIds = new List<string>(alwaysUnlockedList.Doors.Count + unlockingData.Doors.Count);               
            
            foreach (AlwaysUnlockedList.UnlockedDoorData unlockedDoor in alwaysUnlockedList.Doors)
            {
                doorIds.Add(unlockedDoor.Id);
            }

            foreach (string doorId in unlockingData.Doors)
            {
                doorIds.Add(doorId);
            }
            
            List<ClientItemAccessor> doorAccessors = new List<ClientItemAccessor>(doorIds.Count);
            
            // Each accessor is awaited in turn, so grid order matches id order; the grid is
            // refreshed only after the last one resolves.
            foreach (string doorId in doorIds)
            {
                var doorAccessor = await itemDataService.GetItemAccessor(doorId);
                doorAccessors.Add(doorAccessor);
            }

            _itemSelectorGrid.RefreshData(doorAccessors);
        }
    }
}
