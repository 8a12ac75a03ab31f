/*
 * Lists the floor skins the player may build in a selector grid and reports the chosen skin
 * through a callback from a BuildingFloorSkinListPayload. Initialize gathers always-unlocked and
 * unlocked floor skin ids and resolves them in one batch through the map data service's floor skin
 * accessor. Hovering a skin shows its build cost and info panels. Selecting a skin invokes the
 * callback and closes the screen.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Input;
using System.Collections.Generic;
using Moonfrost.PlayerData;
using Moonfrost.PlayerData.Goals;
using Moonfrost.UI.Components;
using Moonfrost.WorldMap.Data;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;


namespace Moonfrost.UI.BuildMode
{
    public class BuildingFloorSkinListView : UIScreenView
    {
        [SerializeField] private Components.UIFloorSkinSelectorGrid _itemSelectorGridGrid;
        [SerializeField] private ItemCostPanel _itemCostPanel;
        [SerializeField] private GenericItemInfoPanel _skinInfoPanel;
        
        private System.Action<FloorSkin> _onFloorSkinSelected;
        private PlayerProfile _playerProfile;
        /// <summary>
        /// Item data service accessed through the loader interface; OnFloorSkinHovered passes it to
        /// the cost panel together with the player profile.
        /// </summary>
        private CALVAREN.Items.Data.IItemAccessorLoader<Moonfrost.Items.Data.ClientItemAccessor> _itemAccessorLoader;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            
            if (screenLoader.DataDefinition is BuildingFloorSkinListPayload floorSkinListPayload)
                _onFloorSkinSelected = floorSkinListPayload.OnFloorSkinSelected;
            else
                _onFloorSkinSelected = null;
            
            _playerProfile = Moonfrost.Services.ServiceLocator.Active.Get<PlayerProfile>();
            _itemAccessorLoader = Moonfrost.Services.ServiceLocator.Active?.Get<Moonfrost.Items.Data.ItemDataService>();

            MapDataLoaderService mapDataLoaderService = Moonfrost.Services.ServiceLocator.Active.Get<MapDataLoaderService>();
            AlwaysUnlockedList alwaysUnlockedList = _playerProfile.AlwaysUnlockedList;
            UnlockingData unlockingData = _playerProfile.UnlockingData;
            LoadFloorSkins(mapDataLoaderService.FloorSkinAccessor, alwaysUnlockedList, unlockingData).Forget();

            // Both panels start hidden and appear only while a skin is hovered.
            _itemCostPanel.gameObject.SetActive(false);
            _skinInfoPanel.gameObject.SetActive(false);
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

        public void OnFloorSkinSelected(FloorSkin floorSkin)
        {
            _onFloorSkinSelected?.Invoke(floorSkin);
            Close();
        }
        
        /// <summary>
        /// A null skin means nothing is hovered. Both panels are hidden and the method returns
        /// before populating, so Populate never receives null.
        /// </summary>
        public void OnFloorSkinHovered(FloorSkin floorSkin)
        {
            _itemCostPanel.gameObject.SetActive(floorSkin != null);
            _skinInfoPanel.gameObject.SetActive(floorSkin != null);

            if (floorSkin == null)
                return;
            
            _itemCostPanel.Populate(floorSkin.BuildCost, _playerProfile, _itemAccessorLoader);
            _skinInfoPanel.Populate(floorSkin);
        }

        private async UniTask LoadFloorSkins(FloorSkinAccessor floorSkinAccessor, AlwaysUnlockedList alwaysUnlockedList, UnlockingData unlockingData)
        {
            // Always-unlocked ids come first, then unlocked ones; duplicates are kept.
            List<string> floorSkinIds = new List<string>(alwaysUnlockedList.Floors.Count + unlockingData.FloorSkins.Count);               
            
            foreach (AlwaysUnlockedList.UnlockedFloorData unlockedFloor in alwaysUnlockedList.Floors)
            {
                floorSkinIds.Add(unlockedFloor.Id);
            }

            foreach (string floorSkinId in unlockingData.FloorSkins)
            {
                floorSkinIds.Add(floorSkinId);
            }

            // All ids are resolved in a single GetRangeAsync call, and the grid is filled once
            // with the result.
            var skinAccessors = await floorSkinAccessor.GetRangeAsync(floorSkinIds.ToArray(), null);
            _itemSelectorGridGrid.RefreshData(skinAccessors);
        }
    }
}
