/*
 * Plays build mode through its HUD button, toolbar buttons and BuildMode input actions, then
 * checks the map, the coins and the build inventory. The constructor starts a session and opens
 * build mode, so each test begins inside it. The helpers chain toolbar clicks, pointer moves over
 * world x/z coordinates and confirm buttons into the player's gestures. Coins start at 100: floors
 * cost 2 a tile, wall segments 1 and doors 5, and demolishing this session's pieces refunds them,
 * as the assertions trace. Floors are dragged between tile centres at half coordinates, walls
 * along whole-number grid lines.
 */
using System.Linq;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

namespace Moonfrost.Tests
{
    /// <summary>Build mode played as the player does: HUD button, toolbar clicks, BuildMode keys and the pointer over tiles.</summary>
    [Collection("ServiceLocator")]
    public sealed class BuildModePlayerTests : PlaySession
    {
        /// <summary>
        /// Item ids: Coin is counted in the tool inventory, Chair in the build inventory.
        /// </summary>
        private const string Coin = "8dc2c308d84bb30439ae10db9cbbf294";
        private const string Chair = "f9c1350b35179490ed36a6a0dd6850db";

        /// <summary>
        /// Each test starts with build mode entered and its view controls shown.
        /// </summary>
        public BuildModePlayerTests()
        {
            StartSession(0);
            RunUntil(() => GameObject.Find("BuildModeEnterButton(Clone)") != null);
            EngineLoop.Frames(30);
            Click("BuildModeEnterButton(Clone)/Button");
            RunUntil(() => GameObject.Find("BuildModeViewControls(Clone)") != null);
        }

        /// <summary>
        /// Looked up on each use, so it always gives the map of the running session.
        /// </summary>
        private static Map Map => ServiceLocator.Active.Get<MapLoader>().MapToUse;
        /// <summary>
        /// Every cost and refund in these tests is measured through this count.
        /// </summary>
        private static int Coins => ServiceLocator.Active.Get<PlayerProfile>().ToolInventory.GetItemQuantityInInventory(Coin);

        [Fact]
        public void TheHudButtonEntersBuildModeAndTheExitButtonLeavesIt()
        {
            var buildMode = ServiceLocator.Active.Get<BuildModeService>();
            Assert.True(buildMode.isInBuildMode);
            Assert.Null(Map.MapObjectHosts.Items.Find("Rabbit(Clone)")); // wildlife cached and despawned
            Assert.NotNull(GameObject.Find("BuildModeButtons(Clone)"));

            Click("BuildModeButtons(Clone)/ExitButton");
            EngineLoop.Frames(5);
            Assert.False(buildMode.isInBuildMode);
            Assert.Null(GameObject.Find("BuildModeToolbar(Clone)"));
            // Leaving build mode brings the wildlife back.
            Assert.NotNull(Map.MapObjectHosts.Items.Find("Rabbit(Clone)"));
        }

        [Fact]
        public void DraggedFloorsCostTwoCoinsATileAndBecomeSavedFloor()
        {
            OpenTool("Main/BuildButton", "Build/FloorsButton");
            // Tile centres from 1.5 to 3.5 by 1.5 to 2.5 give 3 × 2 = 6 tiles.
            Apply("BuildingFloors", 1.5f, 1.5f, 3.5f, 2.5f);

            Assert.Equal(6, Map.Floor.GridFloorSaved.GetAll().Count());
            // 6 tiles × 2 coins = 12, and 100 − 12 = 88.
            Assert.Equal(88, Coins);
            Assert.Equal(6, Map.Floor.GetAllFloorTileComponents().Length);
        }

        [Fact]
        public void ATooLargeFloorShowsTheNotEnoughResourcesMessageOnceAndBuildsNothing()
        {
            OpenTool("Main/BuildButton", "Build/FloorsButton");
            Apply("BuildingFloors", -3.5f, -3.5f, 5.5f, 5.5f, 10); // 100 tiles, 200 coins

            Transform toasts = Find("GameplayNotifications(Clone)/Container");
            // Exactly one toast appears, although the refused drag covers 100 tiles.
            Assert.Equal(1, toasts.childCount);
            Assert.Equal("BUILD_MODE_NOT_ENOUGH_RESOURCES", toasts.GetChild(0).GetComponentInChildren<TMPro.TMP_Text>().text);
            Assert.Empty(Map.Floor.GridFloorSaved.GetAll());
            Assert.Equal(100, Coins);
        }

        [Fact]
        public void WallsAroundAFloorWithAFloorAboveMakeARoom()
        {
            OpenTool("Main/BuildButton", "Build/FloorsButton");
            Apply("BuildingFloors", 1.5f, 1.5f, 3.5f, 2.5f);
            OpenTool("Build/WallsButton");
            Click("BuildingWalls(Clone)/HeightDown"); // the Farm is one level high: walls one segment high
            // Four drags close a 3 by 2 ring: 3 + 2 + 3 + 2 = 10 segments.
            Drag(1, 1, 4, 1);
            Drag(4, 1, 4, 3);
            Drag(4, 3, 1, 3);
            Drag(1, 3, 1, 1);
            Confirm("BuildingWalls");
            Assert.Equal(0, Map.Rooms.GetRoomCount()); // open to the sky

            Assert.True(InputAction.Find("BuildMode/HeightChange").Perform(1f)); // the grid one level up: the ceiling
            OpenTool("Build/FloorsButton");
            // 3 × 2 = 6 more tiles, on the upper level.
            Apply("BuildingFloors", 2.5f, 2.5f, 4.5f, 3.5f); // seen from the camera, one tile back at that height

            Assert.Equal(10, Map.Walls.GridEntityWall.GetAllSegments().Count());
            Assert.Equal(12, Map.Floor.GridFloorSaved.GetAll().Count());
            // 100 − 12 for the lower floor − 10 for the walls − 12 for the ceiling = 66.
            Assert.Equal(66, Coins);
            // With the ceiling in place, the walled floor becomes exactly one room, of type
            // Inside.
            Assert.Equal(Moonfrost.WorldMap.Data.Rooms.DataRoomType.Inside, Assert.Single(Map.Rooms.GetAllRooms()).Type);
        }

        [Fact]
        public void TheHeightKeyRaisesTheGridAndTheWallButtonCyclesTheWallVisibility()
        {
            var heightControls = ServiceLocator.Active.Get<BuildModeService>().HeightControls;
            Assert.Equal(0, heightControls.MaxHeight);

            Assert.True(InputAction.Find("BuildMode/HeightChange").Perform(1f));
            EngineLoop.Frames(1);
            Assert.Equal(1, heightControls.MaxHeight);
            Assert.Equal("1", Text("BuildModeViewControls(Clone)/Height"));
            Click("BuildModeViewControls(Clone)/HeightDown");
            Assert.Equal(0, heightControls.MaxHeight);

            var mode = heightControls.VisibilityMode;
            Click("BuildModeViewControls(Clone)/Visibility");
            // Only a change of mode is checked, not which mode follows.
            Assert.NotEqual(mode, heightControls.VisibilityMode);
        }

        [Fact]
        public void AChairFromTheBuildInventoryIsPlacedAtThePointedTile()
        {
            var buildInventory = ServiceLocator.Active.Get<PlayerProfile>().BuildInventory;
            PlaceChair();
            EngineLoop.Frames(5);

            Assert.NotNull(Map.MapObjectHosts.Items.Find("WoodenChair_World(Clone)"));
            // The build inventory held 2 chairs; placing one leaves 1.
            Assert.Equal(1, buildInventory.GetItemQuantityInInventory(Chair));
        }

        [Fact]
        public void TheFloorSkinListOffersOnlyTheUnlockedSkins()
        {
            OpenTool("Main/BuildButton", "Build/FloorsButton");
            OpenSkins("BuildingFloors");

            Transform content = Find("FloorSkinList(Clone)/Grid/Content");
            var names = content.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).ToArray();
            Assert.Equal(new[] { "Wood floor", "Stone floor" }, names); // Marble is locked
            Click("FloorSkinList(Clone)/Grid/Content/Item(Clone)");
            EngineLoop.Frames(5);
            // Picking a skin closes the list.
            Assert.Null(GameObject.Find("FloorSkinList(Clone)"));
        }

        [Fact]
        public void RepaintingThisSessionsWoodFloorsWithStoneCostsTheDifference()
        {
            OpenTool("Main/BuildButton", "Build/FloorsButton");
            PickFirstSkin("BuildingFloors", "FloorSkinList"); // Wood, the current skin, listed first
            Apply("BuildingFloors", 1.5f, 1.5f, 3.5f, 2.5f);
            OpenTool("BackButton", "Main/PaintButton", "Paint/FloorsButton");
            PickFirstSkin("PaintingFloors", "FloorSkinList"); // now both loaded, in unlocked order: Stone first
            EngineLoop.Frames(5);
            // Repaints 2 × 2 = 4 of the 6 wood tiles.
            Apply("PaintingFloors", 1.5f, 1.5f, 2.5f, 2.5f);

            Assert.Equal(4, Map.Floor.GridFloorSaved.GetAll().Count(f => f.FloorSkin == "Stone"));
            Assert.Equal(84, Coins); // 88 after building; Stone (3) over this session's Wood (2) costs 1 a tile
        }

        [Fact]
        public void DemolishingThisSessionsFloorsAndWallsRemovesThemAndRefundsTheirCost()
        {
            OpenTool("Main/BuildButton", "Build/FloorsButton");
            Apply("BuildingFloors", 1.5f, 1.5f, 3.5f, 2.5f);
            OpenTool("Build/WallsButton");
            Click("BuildingWalls(Clone)/HeightDown");
            // Walls from x 1 to 4 along z 4: 3 segments for 3 coins.
            Apply("BuildingWalls", 1, 4, 4, 4);
            Click("BuildModeToolbar(Clone)/BackButton");
            // Two floor tiles of the first row, at x 1.5 and 2.5.
            Demolish(1.5f, 1.5f, 2.5f, 1.5f);
            Demolish(1.5f, 4f, 2.5f, 4f);

            // 6 − 2 tiles and 3 − 2 segments remain.
            Assert.Equal(4, Map.Floor.GridFloorSaved.GetAll().Count());
            Assert.Equal(1, Map.Walls.GridEntityWall.GetAllSegments().Count());
            Assert.Equal(91, Coins); // 100 - 12 - 3, then 2 tiles (4) and 2 wall segments (2) refunded
        }

        [Fact]
        public void APlacedChairIsPickedUpTurnedMovedAndStoredBackWithTheDeleteKey()
        {
            var buildInventory = ServiceLocator.Active.Get<PlayerProfile>().BuildInventory;
            PlaceChair();
            // Ends placement before the chair is clicked on.
            Perform("BuildMode/Cancel", 6);
            Transform chair = Map.MapObjectHosts.Items.Find("WoodenChair_World(Clone)");
            Vector3 placedAt = chair.position;

            var rotation = chair.GetComponent<Moonfrost.Items.StaticItem>().Rotation;

            ClickTile(placedAt.x, placedAt.z); // click the chair: it is picked up
            // Turns the chair while it is held.
            Perform("BuildMode/RotateItem", 1);
            ClickTile(2.5f, 4.5f);
            EngineLoop.Frames(5);
            chair = Map.MapObjectHosts.Items.Find("WoodenChair_World(Clone)"); // placed anew
            Assert.NotEqual(placedAt, chair.position);
            Assert.NotEqual(rotation, chair.GetComponent<Moonfrost.Items.StaticItem>().Rotation);

            ClickTile(chair.position.x, chair.position.z);
            EngineLoop.Frames(5);
            // Delete on the held chair stores it, rather than placing it, so the build inventory
            // is back to 2.
            Perform("BuildMode/Delete", 6);
            Assert.Null(Map.MapObjectHosts.Items.Find("WoodenChair_World(Clone)"));
            Assert.Equal(2, buildInventory.GetItemQuantityInInventory(Chair));
        }

        [Fact]
        public void PaintingAWallWithBrickChangesItsSegmentsSkin()
        {
            OpenTool("Main/BuildButton", "Build/WallsButton");
            PickFirstSkin("BuildingWalls", "WallSkinList"); // BuildMode, the current skin, listed first
            Click("BuildingWalls(Clone)/HeightDown");
            // 3 segments for 3 coins, leaving 97.
            Apply("BuildingWalls", 1, 1, 4, 1);
            OpenTool("BackButton", "Main/PaintButton", "Paint/WallsButton");
            PickFirstSkin("PaintingWalls", "WallSkinList"); // Brick
            EngineLoop.Frames(5);
            // Along the wall line z = 1, over the middles of the three segments.
            Apply("PaintingWalls", 1.5f, 1f, 3.5f, 1f);

            Assert.Equal(3, Map.Walls.GridEntityWall.GetAllSegments().Count(w => w.WallSkin == "Brick"));
            // 97 − 3: repainting to Brick costs 1 per segment here.
            Assert.Equal(94, Coins);
        }

        [Fact]
        public void DemolishingAPlacedChairStoresItBackInTheBuildInventory()
        {
            var buildInventory = ServiceLocator.Active.Get<PlayerProfile>().BuildInventory;
            PlaceChair();
            Perform("BuildMode/Cancel", 6);
            Vector3 chair = Map.MapObjectHosts.Items.Find("WoodenChair_World(Clone)").position;
            // A one-tile demolish area at the chair's position.
            Demolish(chair.x, chair.z, chair.x, chair.z);

            Assert.Null(Map.MapObjectHosts.Items.Find("WoodenChair_World(Clone)"));
            Assert.Equal(2, buildInventory.GetItemQuantityInInventory(Chair));
        }

        [Fact]
        public void ADoorGoesIntoAWallForFiveCoinsAndNotOntoOpenGround()
        {
            OpenTool("Main/BuildButton", "Build/WallsButton");
            Click("BuildingWalls(Clone)/HeightDown");
            Apply("BuildingWalls", 1, 1, 4, 1);
            OpenTool("Build/DoorsButton");

            // On open ground the door is refused, with one toast and no coins spent.
            ClickTile(5.5f, 5.5f);
            Transform toasts = Find("GameplayNotifications(Clone)/Container");
            Assert.Equal(1, toasts.childCount);
            // 97 is what the 3 wall segments left.
            Assert.Equal(97, Coins);

            ClickTile(2.5f, 1f);
            EngineLoop.Frames(5);
            Assert.NotNull(Map.MapObjectHosts.Items.Find("WoodenDoor_World(Clone)"));
            // The door costs 5: 97 − 5 = 92.
            Assert.Equal(92, Coins);
        }

        /// <summary>Clicks the toolbar's buttons in turn (paths under BuildModeToolbar), then lets the tool open.</summary>
        private static void OpenTool(params string[] buttons)
        {
            // Each path is relative to the toolbar, so a chain such as BackButton,
            // Main/PaintButton, Paint/FloorsButton walks through its menus.
            foreach (string button in buttons)
            {
                Click("BuildModeToolbar(Clone)/" + button);
            }
            EngineLoop.Frames(30);
        }

        private static void OpenSkins(string tool)
        {
            // Opens the skin list of the tool already open and gives it 30 frames to fill.
            Click(tool + "(Clone)/SkinButton");
            EngineLoop.Frames(30);
        }

        private static void PickFirstSkin(string tool, string list)
        {
            OpenSkins(tool);
            // Clicks the list entry named Item(Clone); the comment at each call says which skin
            // that turns out to be.
            Click(list + "(Clone)/Grid/Content/Item(Clone)");
        }

        /// <summary>The player's drag: point at one tile, press, point at another, release.</summary>
        private static void Drag(float x0, float z0, float x1, float z1)
        {
            Point(x0, z0, "BuildMode/Point");
            Perform("BuildMode/MousePress", 1);
            Point(x1, z1, "BuildMode/Point");
            // Gives frames between the second point and the release.
            EngineLoop.Frames(5);
            Perform("BuildMode/MouseRelease", 11);
        }

        private static void Confirm(string tool, int frames = 30)
        {
            Click(tool + "(Clone)/ConfirmButton");
            EngineLoop.Frames(frames);
        }

        /// <summary>Drags over the tiles and confirms the open tool (e.g. BuildingFloors).</summary>
        private static void Apply(string tool, float x0, float z0, float x1, float z1, int frames = 30)
        {
            // Confirm waits 30 frames by default; the too-large-floor test passes 10.
            Drag(x0, z0, x1, z1);
            Confirm(tool, frames);
        }

        private static void Demolish(float x0, float z0, float x1, float z1)
        {
            // Demolish is a tool of the main menu, then dragged and confirmed like building.
            OpenTool("Main/DemolishButton");
            Apply("Demolishing", x0, z0, x1, z1);
        }

        private static void ClickTile(float x, float z)
        {
            // One click after pointing, used both to place an item and to pick one up.
            Point(x, z, "BuildMode/Point");
            Perform("BuildMode/MouseClick", 1);
        }

        /// <summary>Picks the build inventory's first slot (the chair) and puts it down at (5.5, 5.5).</summary>
        private static void PlaceChair()
        {
            Click("BuildModeButtons(Clone)/InventoryButton");
            // Waits for the panel that the inventory button opens.
            RunUntil(() => GameObject.Find("DecorationSelection(Clone)") != null);
            Find("DecorationSelection(Clone)/Slots/HotbarSlot(Clone)").GetComponent<IPointerDownHandler>().OnPointerDown(null); // the player's click on the slot
            EngineLoop.Frames(5);
            ClickTile(5.5f, 5.5f);
        }
    }
}
