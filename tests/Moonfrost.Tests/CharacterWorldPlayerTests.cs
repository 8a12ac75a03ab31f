using System;
using System.IO;
using Moonfrost.CameraService;
using Moonfrost.Character;
using Moonfrost.Climates;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Moonfrost.Tests
{
    /// <summary>The character, the camera and the weather on the map, driven as the player does: offline session, then keys, the pointer and clicks.</summary>
    [Collection("ServiceLocator")]
    public sealed class CharacterWorldPlayerTests : IDisposable
    {
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "moonfrost-char-" + Guid.NewGuid().ToString("N"));
        private CharacterMaster _master;

        public CharacterWorldPlayerTests()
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

        private Vector3 CharacterPosition => _master.CharacterGameObject.transform.position;

        private void PlayOffline()
        {
            Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Moonfrost/Boot").WaitForCompletion());
            RunUntil(() => GameObject.Find("StartScreen(Clone)") != null);
            Click("StartScreen(Clone)/EmailInput/PlayOfflineButton");
            RunUntil(() => GameObject.Find("InfographicScreen(Clone)") != null);
            Click("InfographicScreen(Clone)/CloseButton");
            RunUntil(() => GameObject.Find("CharacterSelection(Clone)") != null);
            Click("CharacterSelection(Clone)/Characters/Farmer");
            Click("CharacterSelection(Clone)/ConfirmButton");
            _master = ServiceLocator.Active.Get<CharacterMaster>();
            RunUntil(() => _master.CharacterGameObject != null);
            EngineLoop.Frames(30);
        }

        private static Vector2 Point(float x, float z)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(x, 0f, z));
            var position = new Vector2(screen.x, screen.y);
            Mouse.current.position.value = position;
            InputAction.Find("Player/Point").Press(position);
            EngineLoop.Frames(1);
            return position;
        }

        private static void Key(string action)
        {
            Assert.True(InputAction.Find(action).Perform());
            EngineLoop.Frames(1);
        }

        [Fact]
        public void AClickOnOpenGroundWalksToThatTileTheCameraFollowsAndTheZoomKeyChangesTheView()
        {
            PlayOffline();
            Vector3 cameraStart = Camera.main.transform.position;
            Point(3f, -3f);
            Assert.Equal(135f, _master.CharacterGameObject.transform.eulerAngles.y, 1); // idle, it faces the pointer

            Point(4f, 3f);
            Key("Player/PointerClick");
            RunUntil(() => Vector3.Distance(CharacterPosition, new Vector3(4f, 0f, 3f)) < 0.35f, 300);
            EngineLoop.Frames(30);
            Assert.True(Vector3.Distance(CharacterPosition, new Vector3(4f, 0f, 3f)) < 0.35f);
            Assert.NotEqual(cameraStart, Camera.main.transform.position);

            Vector2 before = Point(4f, 3f);
            Assert.True(InputAction.Find("Player/Zoom").Perform(-1f));
            EngineLoop.Frames(1);
            Assert.NotEqual(before, Point(4f, 3f));
        }

        [Fact]
        public void OutOfRangeCommandsWalkFirstAndAYieldingUseIsNotReportedCancelled()
        {
            PlayOffline();
            int cancelled = 0;
            _master.ActionMediatorInfo.OnCommandCancelled += (command, current) => cancelled++;
            Transform statusItems = ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.StatusItems;

            // Hoe on a far tile: the character walks into reach, then tills it.
            Key("Player/Hotbar2");
            Point(2f, 6f);
            Key("Player/Use");
            RunUntil(() => statusItems.Find("TilledSoil(Clone)") != null, 300);
            Assert.True(Vector3.Distance(CharacterPosition, new Vector3(2f, 0f, 6f)) <= 1.5f);
            EngineLoop.Frames(30); // the hoe's swing ends

            // Use with an empty hand on the far ripe carrot (the yield-on-interaction path): walk there, harvest, nothing cancelled.
            Transform items = ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.Items;
            Key("Player/Hotbar5");
            Point(5f, 2f);
            Key("Player/Use");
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
            PlayOffline();
            Vector3 spawn = ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.SpawnPoint.position;

            Point(4f, 3f);
            Key("Player/PointerClick");
            EngineLoop.Frames(60);
            Assert.True(Vector3.Distance(CharacterPosition, spawn) > 1f);
            Click("DayTimeBar(Clone)/Unstuck");
            Assert.True(Vector3.Distance(spawn, CharacterPosition) < 0.2f);

            Key("Player/PointerClick");
            EngineLoop.Frames(60);
            Key("Player/TeleportSpawn");
            Assert.True(Vector3.Distance(spawn, CharacterPosition) < 0.2f);
        }

        [Fact]
        public void ACharacterFallenBelowTheGroundIsPutBackOnFreeGround()
        {
            PlayOffline();
            _master.PlayerCharacter.TeleportCharacter(new Vector3(3f, -10f, 3f)); // no physics here to fall with
            RunUntil(() => CharacterPosition.y > -1f, 90);
        }

        [Fact]
        public void BuildModeHandsTheMovementAndTheCameraToTheVirtualCharacterAndBack()
        {
            PlayOffline();
            CameraSystem cameraSystem = ServiceLocator.Active.Get<CameraSystem>();
            Vector3 characterStart = CharacterPosition;

            Click("BuildModeEnterButton(Clone)/Button");
            Assert.False(_master.IsCharacterActive);
            GameObject anchor = _master.ControllingCharacterGO;
            Assert.Same(anchor.transform, cameraSystem.GetCameraTarget());
            InputAction move = InputAction.Find("BuildMode/Move");
            Assert.True(move.Press(new Vector2(1f, 0f)));
            EngineLoop.Frames(20);
            move.Release();
            Assert.True(Vector3.Distance(anchor.transform.position, characterStart) > 1f);
            Assert.Equal(characterStart, CharacterPosition);

            Key("UI/Back");
            Assert.True(_master.IsCharacterActive);
            Assert.Same(_master.CharacterGameObject.transform, cameraSystem.GetCameraTarget());
        }

        [Fact]
        public void TheWateringCanRunningDryShakesTheCamera()
        {
            PlayOffline();
            Transform camera = Camera.main.transform;
            Vector3 rest = camera.localPosition;
            Key("Player/Hotbar1");
            Point(1f, 0f);
            for (int i = 0; i < 10; i++)
            {
                Key("Player/Use");
                EngineLoop.Frames(30);
                Assert.Equal(rest, camera.localPosition);
            }

            Key("Player/Use"); // empty: the first commit's RefillCameraShakeComponent triggers its ShakeTrigger
            RunUntil(() => camera.localPosition != rest, 10);
            Assert.Equal(rest.z, camera.localPosition.z);
            RunUntil(() => camera.localPosition == rest, 60);
        }

        [Fact]
        public void InteractingWithAPlacedChairSeatsTheCharacterOnIt()
        {
            PlayOffline();
            Click("BuildModeEnterButton(Clone)/Button");
            RunUntil(() => GameObject.Find("BuildModeButtons(Clone)") != null);
            Click("BuildModeButtons(Clone)/InventoryButton");
            RunUntil(() => GameObject.Find("DecorationSelection(Clone)") != null);
            GameObject.Find("DecorationSelection(Clone)").transform.Find("Slots/HotbarSlot(Clone)").GetComponent<UnityEngine.EventSystems.IPointerDownHandler>().OnPointerDown(null);
            EngineLoop.Frames(5);
            Point(5.5f, 5.5f);
            Key("BuildMode/MouseClick");
            Key("BuildMode/Cancel");
            Click("BuildModeButtons(Clone)/ExitButton");
            Transform chair = ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.Items.Find("WoodenChair_World(Clone)");
            Transform seat = null;
            _master.ActionMediatorInfo.OnSeated += s => seat = s;

            Point(5.5f, 5.5f);
            Key("Player/Interact");
            RunUntil(() => seat != null, 300);

            Assert.Same(chair.Find("Seat"), seat);
            Assert.True(Vector3.Distance(CharacterPosition, chair.position) <= 1.5f);
        }

        [Fact]
        public void RainPutsItsElementsOnTheMapWetsTilledGroundAndDropsBranches()
        {
            PlayOffline();
            Map map = ServiceLocator.Active.Get<MapLoader>().MapToUse;
            Key("Player/Hotbar2");
            Point(1f, 0f);
            Key("Player/Use");
            RunUntil(() => map.MapObjectHosts.StatusItems.Find("TilledSoil(Clone)") != null, 100);
            Vector3 tilled = map.MapObjectHosts.StatusItems.Find("TilledSoil(Clone)").position;

            // The weather machine's way of starting a weather.
            Weather rain = Addressables.LoadAssetAsync<Weather>("Moonfrost/World/Weather/Rain").WaitForCompletion();
            rain.Enable();
            rain.SetStrength(1f);
            Transform effects = map.MapObjectHosts.WeatherEffects;
            Assert.NotNull(effects.Find("RainWatering(Clone)"));
            Assert.NotNull(effects.Find("RainBranches(Clone)"));

            RunUntil(() => CountNamed(map.MapObjectHosts.Items, "Wood_World", true) >= 2, 600);
            int branches = CountNamed(map.MapObjectHosts.Items, "Wood_World", true);
            RunUntil(() => WetAt(map, tilled), 600);
            EngineLoop.Frames(300);
            Assert.Equal(branches, CountNamed(map.MapObjectHosts.Items, "Wood_World", true)); // the weather's spawn cap

            rain.Disable();
            EngineLoop.Frames(1);
            Assert.Null(effects.Find("RainWatering(Clone)"));
        }

        private static bool WetAt(Map map, Vector3 position)
        {
            foreach (Transform status in map.MapObjectHosts.StatusItems)
            {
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
                count += item.name.StartsWith(prefix) && (anyState || item.gameObject.activeSelf) ? 1 : 0;
            }
            return count;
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
