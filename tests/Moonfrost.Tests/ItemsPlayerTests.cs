/*
 * End-to-end tests that start an offline session through PlaySession and drive the game as a
 * player does, through input actions, pointer presses on named UI objects and debug sheet buttons.
 * One test scrolls the hotbar and sells from the inventory screen. The other adds items from the
 * debug sheet, wears a hat from the inventory, quits and restarts to check that the gear and build
 * items were saved, and then takes the hat off. Both reach the HUD through PlayOfflineToTheHotbar,
 * which waits for the hotbar object and returns the registered profile.
 */
using System.Linq;
using Moonfrost.Character;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Moonfrost.Tests
{
    /// <summary>The item jobs as the player reaches them: the hotbar keys, the HUD's inventory screen, the debug sheet's Items page.</summary>
    [Collection("ServiceLocator")]
    public sealed class ItemsPlayerTests : PlaySession
    {
        private const string Hoe = "9f30767cf9034d700cc35303a67b91a5";
        private const string StrawHat = "c3a9e0d4b7f24e1a9d6b5f8e2a1c7b30";
        private const string Chair = "f9c1350b35179490ed36a6a0dd6850db";

        [Fact]
        public void HotbarScrollEquipsTheNextItemAndTheInventorySellboxSellsTheSelectedStack()
        {
            PlayerProfile profile = PlayOfflineToTheHotbar();
            ChooseFarmer(10);

            // A scroll value of 1 moves the selection from index 0 to 1, and the frame after
            // release lets the hoe show up in the hands slot.
            Assert.True(InputAction.Find("Player/HotbarScroll").Press(1f));
            InputAction.Find("Player/HotbarScroll").Release();
            EngineLoop.Frames(1);
            Assert.Equal(1, profile.Hotbar.CurrentIndex);
            Assert.Equal(Hoe, ServiceLocator.Active.Get<PlayerEquipmentService>().GetItemFromSlot(SlotType.Hands).Definition.Id);

            OpenInventory();
            // UI slot names are one-based: Slot3 is inventory index 2, and selling its whole stack
            // empties it and brings the stack at index 3 to 110.
            PointerDown("Inventory(Clone)/Slots/Slot3");
            PointerDown("Inventory(Clone)/SellStack");
            Assert.True(profile.ToolInventory.GetItemSlot(2).IsEmpty);
            Assert.Equal(110, profile.ToolInventory.GetItemSlot(3).Quantity);

            // Slot4 holds that currency stack itself, whose sell value is 0 or less, so SellOne
            // leaves 110 and the Message text shows the reason.
            PointerDown("Inventory(Clone)/Slots/Slot4");
            PointerDown("Inventory(Clone)/SellOne");
            Assert.Equal(110, profile.ToolInventory.GetItemSlot(3).Quantity);
            Assert.Equal("Item definition sell value is 0 or less", GameObject.Find("Inventory(Clone)").transform.Find("Message").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void DebugSheetAddsItemsAndGearWornFromTheInventoryIsSavedAndLoaded()
        {
            PlayerProfile profile = PlayOfflineToTheHotbar();
            ChooseFarmer(10); // the save is written once a character is chosen
            Press("Items");
            Press("Add Item");
            // Each Add Item opens a list, and the first entry is picked by its label; the hat
            // lands at tool index 4.
            Press("0 - Straw Hat");
            Press("Add Item");
            Press("0 - Wooden Chair");
            Assert.Equal(StrawHat, profile.ToolInventory.GetItemSlot(4).ItemId);
            // The added chairs form a second stack of 2 next to the existing 10 rather than
            // joining it.
            Assert.Equal(new[] { 10, 2 }, profile.BuildInventory.Content.Where(s => s.ItemId == Chair).Select(s => s.Quantity));

            OpenInventory();
            // Two presses on the same slot wear the hat, moving it to Head and emptying index 4.
            PointerDown("Inventory(Clone)/Slots/Slot5");
            PointerDown("Inventory(Clone)/Slots/Slot5");
            Assert.Equal(StrawHat, profile.Equipment.Head.ItemId);
            Assert.True(profile.ToolInventory.GetItemSlot(4).IsEmpty);

            // Quitting saves, and the next start in the same process loads that save.
            Quit();
            PlayerProfile loaded = PlayOfflineToTheHotbar();
            Assert.Equal(StrawHat, loaded.Equipment.Head.ItemId);
            // The two chair stacks, 10 and 2, reload as a total of 12.
            Assert.Equal(12, loaded.BuildInventory.GetItemQuantityInInventory(Chair));

            OpenInventory();
            // Pressing the worn Head slot takes the hat off and returns it to tool index 4.
            PointerDown("Inventory(Clone)/Gear/Head");
            Assert.True(loaded.Equipment.Head.IsEmpty);
            Assert.Equal(StrawHat, loaded.ToolInventory.GetItemSlot(4).ItemId);
        }

        /// <summary>
        /// Starts an offline session and waits until the HUD's hotbar exists, so the profile is
        /// loaded before it is returned.
        /// </summary>
        private static PlayerProfile PlayOfflineToTheHotbar()
        {
            PlayOffline();
            RunUntil(() => GameObject.Find("Hotbar(Clone)") != null);
            return ServiceLocator.Active.Get<PlayerProfile>();
        }

        private static void OpenInventory()
        {
            // The inventory screen opens from the hotbar's button and is waited for by name.
            Click("Hotbar(Clone)/InventoryButton");
            RunUntil(() => GameObject.Find("Inventory(Clone)") != null);
        }
    }
}
