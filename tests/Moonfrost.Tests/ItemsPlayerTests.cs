using System;
using System.IO;
using System.Linq;
using Moonfrost.Character;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using TMPro;
using UnityDebugSheet.Runtime.Core.Scripts;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Moonfrost.Tests
{
    /// <summary>The item jobs as the player reaches them: the hotbar keys, the HUD's inventory screen, the debug sheet's Items page.</summary>
    [Collection("ServiceLocator")]
    public sealed class ItemsPlayerTests : IDisposable
    {
        private const string Hoe = "9f30767cf9034d700cc35303a67b91a5";
        private const string StrawHat = "c3a9e0d4b7f24e1a9d6b5f8e2a1c7b30";
        private const string Chair = "f9c1350b35179490ed36a6a0dd6850db";

        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "moonfrost-itemsplayer-" + Guid.NewGuid().ToString("N"));

        public ItemsPlayerTests()
        {
            Directory.CreateDirectory(_dataPath);
            Application.persistentDataPath = _dataPath;
            PlayerLoopRunner.InstallContext();
        }

        public void Dispose()
        {
            ServiceLocator.Active?.DestroyAll();
            PlayerLoopRunner.DestroyAll();
            EngineLoop.Frames(1);
            Directory.Delete(_dataPath, true);
        }

        [Fact]
        public void HotbarScrollEquipsTheNextItemAndTheInventorySellboxSellsTheSelectedStack()
        {
            PlayerProfile profile = PlayOffline();
            ChooseFarmer();

            Assert.True(InputAction.Find("Player/HotbarScroll").Press(1f));
            InputAction.Find("Player/HotbarScroll").Release();
            EngineLoop.Frames(1);
            Assert.Equal(1, profile.Hotbar.CurrentIndex);
            Assert.Equal(Hoe, ServiceLocator.Active.Get<PlayerEquipmentService>().GetItemFromSlot(SlotType.Hands).Definition.Id);

            OpenInventory();
            PointerDown("Inventory(Clone)/Slots/Slot3");
            PointerDown("Inventory(Clone)/SellStack");
            Assert.True(profile.ToolInventory.GetItemSlot(2).IsEmpty);
            Assert.Equal(110, profile.ToolInventory.GetItemSlot(3).Quantity);

            PointerDown("Inventory(Clone)/Slots/Slot4");
            PointerDown("Inventory(Clone)/SellOne");
            Assert.Equal(110, profile.ToolInventory.GetItemSlot(3).Quantity);
            Assert.Equal("Item definition sell value is 0 or less", GameObject.Find("Inventory(Clone)").transform.Find("Message").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void DebugSheetAddsItemsAndGearWornFromTheInventoryIsSavedAndLoaded()
        {
            PlayerProfile profile = PlayOffline();
            ChooseFarmer(); // the save is written once a character is chosen
            DebugPress("Items");
            DebugPress("Add Item");
            DebugPress("0 - Straw Hat");
            DebugPress("Add Item");
            DebugPress("0 - Wooden Chair");
            Assert.Equal(StrawHat, profile.ToolInventory.GetItemSlot(4).ItemId);
            Assert.Equal(new[] { 10, 2 }, profile.BuildInventory.Content.Where(s => s.ItemId == Chair).Select(s => s.Quantity));

            OpenInventory();
            PointerDown("Inventory(Clone)/Slots/Slot5");
            PointerDown("Inventory(Clone)/Slots/Slot5");
            Assert.Equal(StrawHat, profile.Equipment.Head.ItemId);
            Assert.True(profile.ToolInventory.GetItemSlot(4).IsEmpty);

            ServiceLocator.Active.DestroyAll();
            PlayerLoopRunner.DestroyAll();
            EngineLoop.Frames(1);
            PlayerProfile loaded = PlayOffline();
            Assert.Equal(StrawHat, loaded.Equipment.Head.ItemId);
            Assert.Equal(12, loaded.BuildInventory.GetItemQuantityInInventory(Chair));

            OpenInventory();
            PointerDown("Inventory(Clone)/Gear/Head");
            Assert.True(loaded.Equipment.Head.IsEmpty);
            Assert.Equal(StrawHat, loaded.ToolInventory.GetItemSlot(4).ItemId);
        }

        private static PlayerProfile PlayOffline()
        {
            Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Moonfrost/Boot").WaitForCompletion());
            RunUntil(() => GameObject.Find("StartScreen(Clone)") != null);
            Click("StartScreen(Clone)/EmailInput/PlayOfflineButton");
            RunUntil(() => GameObject.Find("Hotbar(Clone)") != null);
            return ServiceLocator.Active.Get<PlayerProfile>();
        }

        private static void ChooseFarmer()
        {
            RunUntil(() => GameObject.Find("InfographicScreen(Clone)") != null);
            Click("InfographicScreen(Clone)/CloseButton");
            RunUntil(() => GameObject.Find("CharacterSelection(Clone)") != null);
            Click("CharacterSelection(Clone)/Characters/Farmer");
            Click("CharacterSelection(Clone)/ConfirmButton");
            RunUntil(() => ServiceLocator.Active.Get<CharacterMaster>().CharacterGameObject != null);
            EngineLoop.Frames(10);
        }

        private static void OpenInventory()
        {
            Click("Hotbar(Clone)/InventoryButton");
            RunUntil(() => GameObject.Find("Inventory(Clone)") != null);
        }

        private static void DebugPress(string label)
        {
            RunUntil(() => DebugSheet.Instance.CurrentPage.Cells.Any(c => c.Label == label));
            DebugSheet.Instance.CurrentPage.Cells.First(c => c.Label == label).Press(null);
            PlayerLoopRunner.RunFrame();
        }

        private static Transform Find(string path)
        {
            return GameObject.Find(path.Substring(0, path.IndexOf('/'))).transform.Find(path.Substring(path.IndexOf('/') + 1));
        }

        private static void Click(string path)
        {
            Find(path).GetComponent<Button>().onClick.Invoke();
            PlayerLoopRunner.RunFrame();
        }

        private static void PointerDown(string path)
        {
            foreach (IPointerDownHandler handler in Find(path).GetComponents<IPointerDownHandler>())
            {
                handler.OnPointerDown(new PointerEventData(EventSystem.current));
            }
            PlayerLoopRunner.RunFrame();
        }

        private static void RunUntil(Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                PlayerLoopRunner.RunFrame();
            }
            Assert.True(done(), "not reached in " + maxFrames + " frames");
        }
    }
}
