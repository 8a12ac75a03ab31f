/*
 * Shows the wall skins the player has unlocked in a grid and reports the chosen skin back to
 * whichever screen opened this one. Initialize reads the callback from the screen's payload, gets
 * the profile and item services, and starts loading skins without awaiting them, so the grid fills
 * in when the load finishes. Hovering a skin shows its build cost and info panels. Selecting a
 * skin invokes the callback and closes the screen.
 */
using System;
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.PlayerData.Goals;
using Moonfrost.Services;
using Moonfrost.UI.Components;
using Moonfrost.WorldMap.Data;
using System.Collections.Generic;
using Moonfrost.Common;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Moonfrost.UI.BuildMode
{
    public class BuildingWallSkinListView : UIScreenView
    {
        [SerializeField] private UIWallSkinSelectorGrid _itemSelectorGridGrid;
        [SerializeField] private ItemCostPanel         _itemCostPanel;
        [SerializeField] private GenericItemInfoPanel  _skinInfoPanel;

        private Action<WallSkin>                  _onWallSkinSelected;
        private PlayerProfile                     _playerProfile;
        private IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);

            // Without a BuildingWallSkinListPayload the callback is cleared, so selecting a skin
            // only closes the screen.
            if (screenLoader.DataDefinition is BuildingWallSkinListPayload payload)
            {
                _onWallSkinSelected = payload.OnWallSkinSelected;
            }
            else
            {
                _onWallSkinSelected = null;
            }

            _playerProfile        = ServiceLocator.Active.Get<PlayerProfile>();
            _itemAccessorLoader   = ServiceLocator.Active?.Get<ItemDataService>();

            var mapDataLoaderService = ServiceLocator.Active.Get<MapDataLoaderService>();
            var alwaysUnlockedList   = _playerProfile.AlwaysUnlockedList;
            var unlockingData        = _playerProfile.UnlockingData;
            LoadWallSkins(mapDataLoaderService.WallSkinAccessor, alwaysUnlockedList, unlockingData).Forget();

            // Both panels start hidden and only appear once a skin is hovered.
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

        public void OnWallSkinSelected(WallSkin wallSkin)
        {
            // The callback runs before Close, so the opener receives the skin while this screen is
            // still open.
            _onWallSkinSelected?.Invoke(wallSkin);
            Close();
        }

        public void OnWallSkinHovered(WallSkin wallSkin)
        {
            // A null skin hides both panels and returns before either is populated.
            _itemCostPanel.gameObject.SetActive(wallSkin != null);
            _skinInfoPanel.gameObject.SetActive(wallSkin != null);

            if (wallSkin == null) return;

            _itemCostPanel.Populate(wallSkin.BuildCost, _playerProfile, _itemAccessorLoader);
            _skinInfoPanel.Populate(wallSkin);
        }

        private async UniTask LoadWallSkins(WallSkinAccessor wallSkinAccessor, AlwaysUnlockedList alwaysUnlockedList, UnlockingData unlockingData)
        {
            // Ids from the always-unlocked walls come first, then the unlocked skin ids. The
            // capacity is the sum of both counts, and an id that appears in both sources is
            // requested twice.
            var unlockedWallIds   = new List<string>(alwaysUnlockedList.Walls.Count + unlockingData.WallSkins.Count);
            foreach (var wallData in alwaysUnlockedList.Walls) unlockedWallIds.Add(wallData.Id);
            foreach (var id in unlockingData.WallSkins) unlockedWallIds.Add(id);

            var unlockedWallSkins = await wallSkinAccessor.GetRangeAsync(unlockedWallIds.ToArray());
            _itemSelectorGridGrid.RefreshData(unlockedWallSkins);
        }
    }
}
