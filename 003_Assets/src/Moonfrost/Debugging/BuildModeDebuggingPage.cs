/*
 * Debug sheet page with two buttons, one unlocking every wall skin and one every floor skin for
 * the player. Each click handler starts a UniTask and forgets it, so the click returns at once and
 * unlocking happens after the skin list has loaded. Both tasks fetch the player profile and the
 * map data loader from the service locator and stop silently if either is null. They then await
 * the full skin list and unlock each id on the profile's UnlockingData.
 */
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityDebugSheet.Runtime.Core.Scripts;
using Moonfrost.Services;
using Moonfrost.PlayerData;
using Moonfrost.WorldMap.Data;

namespace Moonfrost.Debugging
{
    public class BuildModeDebuggingPage : DefaultDebugPageBase
    {
        protected override string Title { get; } = "Build Mode";

        public override Task Initialize()
        {
            AddButton("Unlock All Wall Skins", OnUnlockAllWallSkins);
            AddButton("Unlock All Floor Skins", OnUnlockAllFloorSkins);

            // Setup is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        private void OnUnlockAllFloorSkins()
        {
            // Forget discards the task, so errors inside it go to UniTask's unobserved-exception
            // handling instead of back to the button.
            UnlockAllFloorSkinsTask().Forget();
        }

        private void OnUnlockAllWallSkins()
        {
            UnlockAllWallSkinsTask().Forget();
        }

        private async UniTask UnlockAllWallSkinsTask()
        {
            var playerProfile = ServiceLocator.Active.Get<PlayerProfile>();

            if (playerProfile == null)
            {
                return;
            }

            var mapDataLoaderService = ServiceLocator.Active.Get<MapDataLoaderService>();

            if (mapDataLoaderService == null)
            {
                return;
            }

            // All wall skins are loaded in one await before any unlocking starts.
            var allWallSkins = await mapDataLoaderService.WallSkinAccessor.GetAllAsync();

            foreach (var wallSkin in allWallSkins)
            {
                // One unlock call per id in the loaded list. An id listed twice is unlocked twice.
                playerProfile.UnlockingData.UnlockWallSkin(wallSkin.Id);
            }
        }

        private async UniTask UnlockAllFloorSkinsTask()
        {
            var playerProfile = ServiceLocator.Active.Get<PlayerProfile>();

            if (playerProfile == null)
            {
                return;
            }

            var mapDataLoaderService = ServiceLocator.Active.Get<MapDataLoaderService>();

            if (mapDataLoaderService == null)
            {
                return;
            }

            var allFloorSkins = await mapDataLoaderService.FloorSkinAccessor.GetAllAsync();

            foreach (var floorSkin in allFloorSkins)
            {
                playerProfile.UnlockingData.UnlockFloorSkin(floorSkin.Id);
            }
        }
    }
}
