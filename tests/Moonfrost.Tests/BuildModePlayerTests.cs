using System;
using System.IO;
using System.Linq;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Moonfrost.Tests
{
    /// <summary>Build mode played as the player does: HUD button, toolbar clicks, BuildMode keys and the pointer over tiles.</summary>
    [Collection("ServiceLocator")]
    public sealed class BuildModePlayerTests : IDisposable
    {
        private const string Coin = "8dc2c308d84bb30439ae10db9cbbf294";
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "moonfrost-build-" + Guid.NewGuid().ToString("N"));

        public BuildModePlayerTests()
        {
            Directory.CreateDirectory(_dataPath);
            Application.persistentDataPath = _dataPath;
            PlayerLoopRunner.InstallContext();
            Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Moonfrost/Boot").WaitForCompletion());
            RunUntil(() => GameObject.Find("StartScreen(Clone)") != null);
            Click("StartScreen(Clone)/EmailInput/PlayOfflineButton");
            RunUntil(() => GameObject.Find("InfographicScreen(Clone)") != null);
            Click("InfographicScreen(Clone)/CloseButton");
            RunUntil(() => GameObject.Find("CharacterSelection(Clone)") != null);
            Click("CharacterSelection(Clone)/Characters/Farmer");
            Click("CharacterSelection(Clone)/ConfirmButton");
            RunUntil(() => GameObject.Find("BuildModeEnterButton(Clone)") != null);
            EngineLoop.Frames(30);
            Click("BuildModeEnterButton(Clone)/Button");
            RunUntil(() => GameObject.Find("BuildModeViewControls(Clone)") != null);
        }

        private static Map Map => ServiceLocator.Active.Get<MapLoader>().MapToUse;
        private static int Coins => ServiceLocator.Active.Get<PlayerProfile>().ToolInventory.GetItemQuantityInInventory(Coin);

        public void Dispose()
        {
            ServiceLocator.Active?.DestroyAll();
            PlayerLoopRunner.DestroyAll();
            EngineLoop.Frames(1);
            Directory.Delete(_dataPath, true);
        }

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
            Assert.NotNull(Map.MapObjectHosts.Items.Find("Rabbit(Clone)"));
        }

        [Fact]
        public void DraggedFloorsCostTwoCoinsATileAndBecomeSavedFloor()
        {
            Click("BuildModeToolbar(Clone)/Main/BuildButton");
            Click("BuildModeToolbar(Clone)/Build/FloorsButton");
            EngineLoop.Frames(30);
            Drag(1.5f, 1.5f, 3.5f, 2.5f);
            Click("BuildingFloors(Clone)/ConfirmButton");
            EngineLoop.Frames(30);

            Assert.Equal(6, Map.Floor.GridFloorSaved.GetAll().Count());
            Assert.Equal(88, Coins);
            Assert.Equal(6, Map.Floor.GetAllFloorTileComponents().Length);
        }

        [Fact]
        public void ATooLargeFloorShowsTheNotEnoughResourcesMessageOnceAndBuildsNothing()
        {
            Click("BuildModeToolbar(Clone)/Main/BuildButton");
            Click("BuildModeToolbar(Clone)/Build/FloorsButton");
            EngineLoop.Frames(30);
            Drag(-3.5f, -3.5f, 5.5f, 5.5f); // 100 tiles, 200 coins
            Click("BuildingFloors(Clone)/ConfirmButton");
            EngineLoop.Frames(10);

            Transform toasts = GameObject.Find("GameplayNotifications(Clone)").transform.Find("Container");
            Assert.Equal(1, toasts.childCount);
            Assert.Equal("BUILD_MODE_NOT_ENOUGH_RESOURCES", toasts.GetChild(0).GetComponentInChildren<TMPro.TMP_Text>().text);
            Assert.Empty(Map.Floor.GridFloorSaved.GetAll());
            Assert.Equal(100, Coins);
        }

        [Fact]
        public void WallsAroundAFloorWithAFloorAboveMakeARoom()
        {
            Click("BuildModeToolbar(Clone)/Main/BuildButton");
            Click("BuildModeToolbar(Clone)/Build/FloorsButton");
            EngineLoop.Frames(30);
            Drag(1.5f, 1.5f, 3.5f, 2.5f);
            Click("BuildingFloors(Clone)/ConfirmButton");
            EngineLoop.Frames(30);
            Click("BuildModeToolbar(Clone)/Build/WallsButton");
            EngineLoop.Frames(30);
            Click("BuildingWalls(Clone)/HeightDown"); // the Farm is one level high: walls one segment high
            Drag(1, 1, 4, 1);
            Drag(4, 1, 4, 3);
            Drag(4, 3, 1, 3);
            Drag(1, 3, 1, 1);
            Click("BuildingWalls(Clone)/ConfirmButton");
            EngineLoop.Frames(30);
            Assert.Equal(0, Map.Rooms.GetRoomCount()); // open to the sky

            Assert.True(InputAction.Find("BuildMode/HeightChange").Perform(1f)); // the grid one level up: the ceiling
            Click("BuildModeToolbar(Clone)/Build/FloorsButton");
            EngineLoop.Frames(30);
            Drag(2.5f, 2.5f, 4.5f, 3.5f); // seen from the camera, one tile back at that height
            Click("BuildingFloors(Clone)/ConfirmButton");
            EngineLoop.Frames(30);

            Assert.Equal(10, Map.Walls.GridEntityWall.GetAllSegments().Count());
            Assert.Equal(12, Map.Floor.GridFloorSaved.GetAll().Count());
            Assert.Equal(66, Coins);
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
            Assert.Equal("1", GameObject.Find("BuildModeViewControls(Clone)").transform.Find("Height").GetComponent<TMPro.TMP_Text>().text);
            Click("BuildModeViewControls(Clone)/HeightDown");
            Assert.Equal(0, heightControls.MaxHeight);

            var mode = heightControls.VisibilityMode;
            Click("BuildModeViewControls(Clone)/Visibility");
            Assert.NotEqual(mode, heightControls.VisibilityMode);
        }

        [Fact]
        public void AChairFromTheBuildInventoryIsPlacedAtThePointedTile()
        {
            var buildInventory = ServiceLocator.Active.Get<PlayerProfile>().BuildInventory;
            Click("BuildModeButtons(Clone)/InventoryButton");
            RunUntil(() => GameObject.Find("DecorationSelection(Clone)") != null);
            var slot = GameObject.Find("DecorationSelection(Clone)").transform.Find("Slots/HotbarSlot(Clone)").GetComponent<UnityEngine.EventSystems.IPointerDownHandler>();
            slot.OnPointerDown(null); // the player's click on the slot
            EngineLoop.Frames(5);
            Point(5.5f, 5.5f);
            Key("BuildMode/MouseClick");
            EngineLoop.Frames(5);

            Assert.NotNull(Map.MapObjectHosts.Items.Find("WoodenChair_World(Clone)"));
            Assert.Equal(1, buildInventory.GetItemQuantityInInventory("f9c1350b35179490ed36a6a0dd6850db"));
        }

        [Fact]
        public void TheFloorSkinListOffersOnlyTheUnlockedSkins()
        {
            Click("BuildModeToolbar(Clone)/Main/BuildButton");
            Click("BuildModeToolbar(Clone)/Build/FloorsButton");
            EngineLoop.Frames(30);
            Click("BuildingFloors(Clone)/SkinButton");
            EngineLoop.Frames(30);

            Transform content = GameObject.Find("FloorSkinList(Clone)").transform.Find("Grid/Content");
            var names = content.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).ToArray();
            Assert.Equal(new[] { "Wood floor", "Stone floor" }, names); // Marble is locked
            Click("FloorSkinList(Clone)/Grid/Content/Item(Clone)");
            EngineLoop.Frames(5);
            Assert.Null(GameObject.Find("FloorSkinList(Clone)"));
        }

        [Fact]
        public void RepaintingThisSessionsWoodFloorsWithStoneCostsTheDifference()
        {
            Click("BuildModeToolbar(Clone)/Main/BuildButton");
            Click("BuildModeToolbar(Clone)/Build/FloorsButton");
            EngineLoop.Frames(30);
            Click("BuildingFloors(Clone)/SkinButton");
            EngineLoop.Frames(30);
            Click("FloorSkinList(Clone)/Grid/Content/Item(Clone)"); // Wood, the current skin, listed first
            Drag(1.5f, 1.5f, 3.5f, 2.5f);
            Click("BuildingFloors(Clone)/ConfirmButton");
            EngineLoop.Frames(30);
            Click("BuildModeToolbar(Clone)/BackButton");
            Click("BuildModeToolbar(Clone)/Main/PaintButton");
            Click("BuildModeToolbar(Clone)/Paint/FloorsButton");
            EngineLoop.Frames(30);
            Click("PaintingFloors(Clone)/SkinButton");
            EngineLoop.Frames(30);
            Click("FloorSkinList(Clone)/Grid/Content/Item(Clone)"); // now both loaded, in unlocked order: Stone first
            EngineLoop.Frames(5);
            Drag(1.5f, 1.5f, 2.5f, 2.5f);
            Click("PaintingFloors(Clone)/ConfirmButton");
            EngineLoop.Frames(30);

            Assert.Equal(4, Map.Floor.GridFloorSaved.GetAll().Count(f => f.FloorSkin == "Stone"));
            Assert.Equal(84, Coins); // 88 after building; Stone (3) over this session's Wood (2) costs 1 a tile
        }

        [Fact]
        public void DemolishingThisSessionsFloorsAndWallsRemovesThemAndRefundsTheirCost()
        {
            Click("BuildModeToolbar(Clone)/Main/BuildButton");
            Click("BuildModeToolbar(Clone)/Build/FloorsButton");
            EngineLoop.Frames(30);
            Drag(1.5f, 1.5f, 3.5f, 2.5f);
            Click("BuildingFloors(Clone)/ConfirmButton");
            EngineLoop.Frames(30);
            Click("BuildModeToolbar(Clone)/Build/WallsButton");
            EngineLoop.Frames(30);
            Click("BuildingWalls(Clone)/HeightDown");
            Drag(1, 4, 4, 4);
            Click("BuildingWalls(Clone)/ConfirmButton");
            EngineLoop.Frames(30);
            Click("BuildModeToolbar(Clone)/BackButton");
            Click("BuildModeToolbar(Clone)/Main/DemolishButton");
            EngineLoop.Frames(30);
            Drag(1.5f, 1.5f, 2.5f, 1.5f);
            Click("Demolishing(Clone)/ConfirmButton");
            EngineLoop.Frames(30);
            Click("BuildModeToolbar(Clone)/Main/DemolishButton");
            EngineLoop.Frames(30);
            Drag(1.5f, 4f, 2.5f, 4f);
            Click("Demolishing(Clone)/ConfirmButton");
            EngineLoop.Frames(30);

            Assert.Equal(4, Map.Floor.GridFloorSaved.GetAll().Count());
            Assert.Equal(1, Map.Walls.GridEntityWall.GetAllSegments().Count());
            Assert.Equal(91, Coins); // 100 - 12 - 3, then 2 tiles (4) and 2 wall segments (2) refunded
        }

        [Fact]
        public void APlacedChairIsPickedUpTurnedMovedAndStoredBackWithTheDeleteKey()
        {
            var buildInventory = ServiceLocator.Active.Get<PlayerProfile>().BuildInventory;
            Click("BuildModeButtons(Clone)/InventoryButton");
            RunUntil(() => GameObject.Find("DecorationSelection(Clone)") != null);
            GameObject.Find("DecorationSelection(Clone)").transform.Find("Slots/HotbarSlot(Clone)").GetComponent<UnityEngine.EventSystems.IPointerDownHandler>().OnPointerDown(null);
            EngineLoop.Frames(5);
            Point(5.5f, 5.5f);
            Key("BuildMode/MouseClick");
            Key("BuildMode/Cancel");
            EngineLoop.Frames(5);
            Transform chair = Map.MapObjectHosts.Items.Find("WoodenChair_World(Clone)");
            Vector3 placedAt = chair.position;

            var rotation = chair.GetComponent<Moonfrost.Items.StaticItem>().Rotation;

            Point(placedAt.x, placedAt.z); // click the chair: it is picked up
            Key("BuildMode/MouseClick");
            Key("BuildMode/RotateItem");
            Point(2.5f, 4.5f);
            Key("BuildMode/MouseClick");
            EngineLoop.Frames(5);
            chair = Map.MapObjectHosts.Items.Find("WoodenChair_World(Clone)"); // placed anew
            Assert.NotEqual(placedAt, chair.position);
            Assert.NotEqual(rotation, chair.GetComponent<Moonfrost.Items.StaticItem>().Rotation);

            Point(chair.position.x, chair.position.z);
            Key("BuildMode/MouseClick");
            EngineLoop.Frames(5);
            Key("BuildMode/Delete");
            EngineLoop.Frames(5);
            Assert.Null(Map.MapObjectHosts.Items.Find("WoodenChair_World(Clone)"));
            Assert.Equal(2, buildInventory.GetItemQuantityInInventory("f9c1350b35179490ed36a6a0dd6850db"));
        }

        [Fact]
        public void PaintingAWallWithBrickChangesItsSegmentsSkin()
        {
            Click("BuildModeToolbar(Clone)/Main/BuildButton");
            Click("BuildModeToolbar(Clone)/Build/WallsButton");
            EngineLoop.Frames(30);
            Click("BuildingWalls(Clone)/SkinButton");
            EngineLoop.Frames(30);
            Click("WallSkinList(Clone)/Grid/Content/Item(Clone)"); // BuildMode, the current skin, listed first
            Click("BuildingWalls(Clone)/HeightDown");
            Drag(1, 1, 4, 1);
            Click("BuildingWalls(Clone)/ConfirmButton");
            EngineLoop.Frames(30);
            Click("BuildModeToolbar(Clone)/BackButton");
            Click("BuildModeToolbar(Clone)/Main/PaintButton");
            Click("BuildModeToolbar(Clone)/Paint/WallsButton");
            EngineLoop.Frames(30);
            Click("PaintingWalls(Clone)/SkinButton");
            EngineLoop.Frames(30);
            Click("WallSkinList(Clone)/Grid/Content/Item(Clone)"); // Brick
            EngineLoop.Frames(5);
            Drag(1.5f, 1f, 3.5f, 1f);
            Click("PaintingWalls(Clone)/ConfirmButton");
            EngineLoop.Frames(30);

            Assert.Equal(3, Map.Walls.GridEntityWall.GetAllSegments().Count(w => w.WallSkin == "Brick"));
            Assert.Equal(94, Coins);
        }

        [Fact]
        public void DemolishingAPlacedChairStoresItBackInTheBuildInventory()
        {
            var buildInventory = ServiceLocator.Active.Get<PlayerProfile>().BuildInventory;
            Click("BuildModeButtons(Clone)/InventoryButton");
            RunUntil(() => GameObject.Find("DecorationSelection(Clone)") != null);
            GameObject.Find("DecorationSelection(Clone)").transform.Find("Slots/HotbarSlot(Clone)").GetComponent<UnityEngine.EventSystems.IPointerDownHandler>().OnPointerDown(null);
            EngineLoop.Frames(5);
            Point(5.5f, 5.5f);
            Key("BuildMode/MouseClick");
            Key("BuildMode/Cancel");
            EngineLoop.Frames(5);
            Vector3 chair = Map.MapObjectHosts.Items.Find("WoodenChair_World(Clone)").position;
            Click("BuildModeToolbar(Clone)/Main/DemolishButton");
            EngineLoop.Frames(30);
            Drag(chair.x, chair.z, chair.x, chair.z);
            Click("Demolishing(Clone)/ConfirmButton");
            EngineLoop.Frames(30);

            Assert.Null(Map.MapObjectHosts.Items.Find("WoodenChair_World(Clone)"));
            Assert.Equal(2, buildInventory.GetItemQuantityInInventory("f9c1350b35179490ed36a6a0dd6850db"));
        }

        [Fact]
        public void ADoorGoesIntoAWallForFiveCoinsAndNotOntoOpenGround()
        {
            Click("BuildModeToolbar(Clone)/Main/BuildButton");
            Click("BuildModeToolbar(Clone)/Build/WallsButton");
            EngineLoop.Frames(30);
            Click("BuildingWalls(Clone)/HeightDown");
            Drag(1, 1, 4, 1);
            Click("BuildingWalls(Clone)/ConfirmButton");
            EngineLoop.Frames(30);
            Click("BuildModeToolbar(Clone)/Build/DoorsButton");
            EngineLoop.Frames(30);

            Point(5.5f, 5.5f);
            Key("BuildMode/MouseClick");
            Transform toasts = GameObject.Find("GameplayNotifications(Clone)").transform.Find("Container");
            Assert.Equal(1, toasts.childCount);
            Assert.Equal(97, Coins);

            Point(2.5f, 1f);
            Key("BuildMode/MouseClick");
            EngineLoop.Frames(5);
            Assert.NotNull(Map.MapObjectHosts.Items.Find("WoodenDoor_World(Clone)"));
            Assert.Equal(92, Coins);
        }

        /// <summary>The player's drag: point at one tile, press, point at another, release.</summary>
        private static void Drag(float x0, float z0, float x1, float z1)
        {
            Point(x0, z0);
            Key("BuildMode/MousePress");
            Point(x1, z1);
            EngineLoop.Frames(5);
            Key("BuildMode/MouseRelease");
            EngineLoop.Frames(10);
        }

        private static void Point(float x, float z)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(x, 0f, z));
            Mouse.current.position.value = new Vector2(screen.x, screen.y);
            InputAction.Find("BuildMode/Point").Press(new Vector2(screen.x, screen.y));
            PlayerLoopRunner.RunFrame();
        }

        private static void Key(string action)
        {
            Assert.True(InputAction.Find(action).Perform());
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

        private static void Click(string path)
        {
            GameObject.Find(path.Substring(0, path.IndexOf('/'))).transform.Find(path.Substring(path.IndexOf('/') + 1)).GetComponent<Button>().onClick.Invoke();
            PlayerLoopRunner.RunFrame();
        }
    }
}
