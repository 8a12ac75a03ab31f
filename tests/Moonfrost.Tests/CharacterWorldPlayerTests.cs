/*
 * Each test starts an offline session through PlaySession and drives it the way a player would. It
 * aims the pointer at map tiles by their x and z, performs named input actions, clicks UI objects
 * by their hierarchy path and presses debug-sheet entries. Time is advanced with EngineLoop
 * frames, or with RunUntil and a frame cap where the result needs an unknown number of frames. Map
 * objects are found as children of the map's host transforms, such as Items, StatusItems and
 * WeatherEffects, and are recognised by their clone names.
 */
using System.Linq;
using Moonfrost.CameraService;
using Moonfrost.Climates;
using Moonfrost.PlayerData;
using Moonfrost.PlayerData.Goals;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using Xunit;

namespace Moonfrost.Tests
{
    /// <summary>The character, the camera and the weather on the map, driven as the player does: offline session, then keys, the pointer and clicks.</summary>
    [Collection("ServiceLocator")]
    public sealed class CharacterWorldPlayerTests : PlaySession
    {
        /// <summary>
        /// This is the wood item's id as the inventory looks it up. The rain test counts wood by
        /// it.
        /// </summary>
        private const string Wood = "f233a8f4362fe5c2fba429d6cc4fe2c0";

        /// <summary>
        /// The position is read from Master on every access, so it stays current after walks and
        /// teleports.
        /// </summary>
        private Vector3 CharacterPosition => Master.CharacterGameObject.transform.position;

        /// <summary>
        /// A value of 1 is passed as the action's value, standing for a button press.
        /// </summary>
        private static void Key(string action) => Perform(action, 1);

        [Fact]
        public void AClickOnOpenGroundWalksToThatTileTheCameraFollowsAndTheZoomKeyChangesTheView()
        {
            StartSession();
            Vector3 cameraStart = Camera.main.transform.position;
            Point(3f, -3f);
            // 135 degrees is the yaw of the direction x 3, z -3, since atan2(3, -3) = 135°. The
            // one-decimal precision allows for rounding in the rotation.
            Assert.Equal(135f, Master.CharacterGameObject.transform.eulerAngles.y, 1); // idle, it faces the pointer

            Point(4f, 3f);
            Key("Player/PointerClick");
            // The test first waits up to 300 frames for arrival. It then runs 30 more frames and
            // checks again, proving the character stays on the tile.
            RunUntil(() => Vector3.Distance(CharacterPosition, new Vector3(4f, 0f, 3f)) < 0.35f, 300);
            EngineLoop.Frames(30);
            Assert.True(Vector3.Distance(CharacterPosition, new Vector3(4f, 0f, 3f)) < 0.35f);
            Assert.NotEqual(cameraStart, Camera.main.transform.position);

            // Point returns a Vector2 for the tile. One frame of zoom must change that value for
            // the same tile.
            Vector2 before = Point(4f, 3f);
            Assert.True(InputAction.Find("Player/Zoom").Perform(-1f));
            EngineLoop.Frames(1);
            Assert.NotEqual(before, Point(4f, 3f));
        }

        [Fact]
        public void OutOfRangeCommandsWalkFirstAndAYieldingUseIsNotReportedCancelled()
        {
            StartSession();
            int cancelled = 0;
            // Every cancellation is counted so the test can show that the harvest through Use is
            // not reported as cancelled.
            Master.ActionMediatorInfo.OnCommandCancelled += (command, current) => cancelled++;
            Transform statusItems = ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.StatusItems;

            // Hoe on a far tile: the character walks into reach, then tills it.
            Key("Player/Hotbar2");
            Point(2f, 6f);
            Key("Player/Use");
            RunUntil(() => statusItems.Find("TilledSoil(Clone)") != null, 300);
            // The tilled soil must sit on the aimed tile (2, 6), and the character must have
            // stopped within 1.5 units of it.
            Assert.True(Vector3.Distance(statusItems.Find("TilledSoil(Clone)").position, new Vector3(2f, 0f, 6f)) < 0.01f);
            Assert.True(Vector3.Distance(CharacterPosition, new Vector3(2f, 0f, 6f)) <= 1.5f);
            EngineLoop.Frames(30); // the hoe's swing ends

            // Use with an empty hand on the far ripe carrot (the yield-on-interaction path): walk there, harvest, nothing cancelled.
            Transform items = ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.Items;
            Key("Player/Hotbar5");
            Point(5f, 2f);
            Key("Player/Use");
            // The wait for one ripe carrot here and for none later implies the map starts with two
            // active ripe carrots.
            RunUntil(() => CountCarrots(items) == 1, 300);
            Assert.True(Vector3.Distance(CharacterPosition, new Vector3(5f, 0f, 2f)) < 2f);
            Assert.Equal(0, cancelled);
            EngineLoop.Frames(30);

            // Interact with the other carrot: walk there, harvest it.
            Point(1f, 1f);
            Key("Player/Interact");
            RunUntil(() => CountCarrots(items) == 0, 300);
            Assert.True(Vector3.Distance(CharacterPosition, new Vector3(1f, 0f, 1f)) < 2f);
        }

        [Fact]
        public void TheUnstuckButtonAndTheTeleportKeyReturnTheCharacterToTheSpawnPoint()
        {
            StartSession();
            Vector3 spawn = ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.SpawnPoint.position;

            Point(4f, 3f);
            Key("Player/PointerClick");
            EngineLoop.Frames(60);
            // The character must first be more than a unit from spawn, or the return would prove
            // nothing.
            Assert.True(Vector3.Distance(CharacterPosition, spawn) > 1f);
            // No frames are run after the click, so the return to spawn must happen within the
            // click itself.
            Click("DayTimeBar(Clone)/Unstuck");
            Assert.True(Vector3.Distance(spawn, CharacterPosition) < 0.2f);

            // The pointer is still on (4, 3), so this click walks the character away from spawn
            // again before the teleport key.
            Key("Player/PointerClick");
            EngineLoop.Frames(60);
            Key("Player/TeleportSpawn");
            Assert.True(Vector3.Distance(spawn, CharacterPosition) < 0.2f);
        }

        [Fact]
        public void ACharacterFallenBelowTheGroundIsPutBackOnFreeGround()
        {
            StartSession();
            Master.PlayerCharacter.TeleportCharacter(new Vector3(3f, -10f, 3f)); // no physics here to fall with
            // After a teleport to y -10, the test waits up to 90 frames for the height to rise
            // above -1.
            RunUntil(() => CharacterPosition.y > -1f, 90);
        }

        [Fact]
        public void BuildModeHandsTheMovementAndTheCameraToTheVirtualCharacterAndBack()
        {
            StartSession();
            CameraSystem cameraSystem = ServiceLocator.Active.Get<CameraSystem>();
            Vector3 characterStart = CharacterPosition;

            Click("BuildModeEnterButton(Clone)/Button");
            Assert.False(Master.IsCharacterActive);
            // While build mode is on, the controlling object is a separate anchor, and the camera
            // must follow it.
            GameObject anchor = Master.ControllingCharacterGO;
            Assert.Same(anchor.transform, cameraSystem.GetCameraTarget());
            InputAction move = InputAction.Find("BuildMode/Move");
            // Holding the move vector (1, 0) for 20 frames must carry the anchor more than a unit
            // away while the real character stays exactly where it was.
            Assert.True(move.Press(new Vector2(1f, 0f)));
            EngineLoop.Frames(20);
            move.Release();
            Assert.True(Vector3.Distance(anchor.transform.position, characterStart) > 1f);
            Assert.Equal(characterStart, CharacterPosition);

            Key("UI/Back");
            Assert.True(Master.IsCharacterActive);
            Assert.Same(Master.CharacterGameObject.transform, cameraSystem.GetCameraTarget());
        }

        [Fact]
        public void TheWateringCanRunningDryShakesTheCamera()
        {
            StartSession();
            Transform camera = Camera.main.transform;
            Vector3 rest = camera.localPosition;
            Key("Player/Hotbar1");
            Point(1f, 0f);
            // Ten uses, each followed by 30 frames, must all leave the camera at rest. The next
            // use is the one expected to find the can empty.
            for (int i = 0; i < 10; i++)
            {
                Key("Player/Use");
                EngineLoop.Frames(30);
                Assert.Equal(rest, camera.localPosition);
            }

            Key("Player/Use"); // empty: the first commit's RefillCameraShakeComponent triggers its ShakeTrigger
            RunUntil(() => camera.localPosition != rest, 10);
            // The shake is expected to leave z untouched. The test then waits up to 60 frames for
            // the camera to return to rest.
            Assert.Equal(rest.z, camera.localPosition.z);
            RunUntil(() => camera.localPosition == rest, 60);
        }

        [Fact]
        public void InteractingWithAPlacedChairSeatsTheCharacterOnIt()
        {
            StartSession();
            Click("BuildModeEnterButton(Clone)/Button");
            RunUntil(() => GameObject.Find("BuildModeButtons(Clone)") != null);
            Click("BuildModeButtons(Clone)/InventoryButton");
            RunUntil(() => GameObject.Find("DecorationSelection(Clone)") != null);
            // The first slot's pointer-down handler is called directly with no event data to
            // select the decoration for placement.
            GameObject.Find("DecorationSelection(Clone)").transform.Find("Slots/HotbarSlot(Clone)").GetComponent<UnityEngine.EventSystems.IPointerDownHandler>().OnPointerDown(null);
            EngineLoop.Frames(5);
            Point(5.5f, 5.5f);
            // The click places the chair at (5.5, 5.5). Cancel then drops the selection, and the
            // exit button leaves build mode.
            Key("BuildMode/MouseClick");
            Key("BuildMode/Cancel");
            Click("BuildModeButtons(Clone)/ExitButton");
            Transform chair = ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.Items.Find("WoodenChair_World(Clone)");
            Transform seat = null;
            // The seat transform passed to OnSeated is recorded, so the wait below ends once the
            // character sits.
            Master.ActionMediatorInfo.OnSeated += s => seat = s;

            Point(5.5f, 5.5f);
            Key("Player/Interact");
            RunUntil(() => seat != null, 300);

            // The seat reported must be the placed chair's own Seat child.
            Assert.Same(chair.Find("Seat"), seat);
            Assert.True(Vector3.Distance(CharacterPosition, chair.position) <= 1.5f);
        }

        [Fact]
        public void RainPutsItsElementsOnTheMapWetsTilledGroundAndDropsBranchesWhoseWoodCompletesTheGoal()
        {
            StartSession();
            Map map = ServiceLocator.Active.Get<MapLoader>().MapToUse;
            Key("Player/Hotbar2");
            Point(1f, 0f);
            Key("Player/Use");
            RunUntil(() => map.MapObjectHosts.StatusItems.Find("TilledSoil(Clone)") != null, 100);
            Vector3 tilled = map.MapObjectHosts.StatusItems.Find("TilledSoil(Clone)").position;

            // The weather machine's way of starting a weather.
            Weather rain = Addressables.LoadAssetAsync<Weather>("Moonfrost/World/Weather/Rain").WaitForCompletion();
            // The effects are checked without running any frames, so Enable with strength 1 must
            // create them under WeatherEffects at once.
            rain.Enable();
            rain.SetStrength(1f);
            Transform effects = map.MapObjectHosts.WeatherEffects;
            Assert.NotNull(effects.Find("RainWatering(Clone)"));
            Assert.NotNull(effects.Find("RainBranches(Clone)"));

            // CountNamed is called with anyState true, so branches that are already inactive still
            // count toward the two.
            RunUntil(() => CountNamed(map.MapObjectHosts.Items, "Wood_World", true) >= 2, 600);
            int branches = CountNamed(map.MapObjectHosts.Items, "Wood_World", true);
            RunUntil(() => WetAt(map, tilled), 600);
            // After 300 more frames the branch count must not have grown.
            EngineLoop.Frames(300);
            Assert.Equal(branches, CountNamed(map.MapObjectHosts.Items, "Wood_World", true)); // the weather's spawn cap

            // The goal track's "Collect wood" by play: a pickaxe breaks each branch, and its wood is picked up where it fell.
            GoalService goals = ServiceLocator.Active.Get<GoalService>();
            // The track begins with Plant and then Craft. Each is completed directly and its popup
            // closed, so Collect becomes the current goal.
            foreach (GoalType done in new[] { GoalType.Plant, GoalType.Craft })
            {
                Assert.Equal(done, goals.Goal.Type);
                goals.CompleteCurrent();
                RunUntil(() => GameObject.Find("GoalAchievedPopup(Clone)") != null);
                EngineLoop.Frames(5);
                Click("GoalAchievedPopup(Clone)/CloseButton");
            }
            Press("Loot");
            // The debug sheet's Loot page sets the pickup radius. The Items page then adds a
            // pickaxe, which is put in the fifth hotbar slot.
            Press("Pickup Radius", "2"); // the wood is picked up where the character stands to break a branch
            UnityDebugSheet.Runtime.Core.Scripts.DebugSheet.Instance.PopPage(false);
            Press("Items");
            Press("Add Item");
            Press("0 - Pickaxe");
            Key("Player/Hotbar5");
            PlayerProfile profile = ServiceLocator.Active.Get<PlayerProfile>();
            while (goals.Goal.Type == GoalType.Collect)
            {
                // First throws when no active branch is left, so the loop fails if the goal is
                // still Collect once every branch has been broken.
                Transform branch = map.MapObjectHosts.Items.Cast<Transform>().First(t => t.name.StartsWith("Wood_World") && t.gameObject.activeSelf);
                int wood = profile.ToolInventory.GetItemQuantityInInventory(Wood);
                // Walk up to it first: after a walk the pointer, still on the same screen point, is over another tile.
                Point(branch.position);
                Key("Player/PointerClick");
                EngineLoop.Frames(150);
                Point(branch.position);
                Key("Player/Use");
                // Breaking one branch is expected to add exactly 2 wood. The test allows up to 900
                // frames for the walk, the break and the pickup.
                RunUntil(() => profile.ToolInventory.GetItemQuantityInInventory(Wood) == wood + 2, 900);
            }
            // Collect is followed by Converse on the goal track.
            Assert.Equal(GoalType.Converse, goals.Goal.Type);

            rain.Disable();
            EngineLoop.Frames(1);
            // One frame after Disable, the rain's effect object must be gone.
            Assert.Null(effects.Find("RainWatering(Clone)"));
        }

        private static bool WetAt(Map map, Vector3 position)
        {
            foreach (Transform status in map.MapObjectHosts.StatusItems)
            {
                // Unity's Vector3 == compares approximately, so the wet soil only needs to sit on
                // the tilled tile's position, not be bit-equal to it.
                if (status.name == "WetSoil(Clone)" && status.position == position)
                {
                    return true;
                }
            }
            return false;
        }

        private static int CountCarrots(Transform items) => CountNamed(items, "CarrotRipe", false);

        private static int CountNamed(Transform items, string prefix, bool anyState)
        {
            int count = 0;
            foreach (Transform item in items)
            {
                // Only direct children are counted. When anyState is false, inactive children
                // (such as harvested carrots) are skipped.
                count += item.name.StartsWith(prefix) && (anyState || item.gameObject.activeSelf) ? 1 : 0;
            }
            return count;
        }
    }
}
