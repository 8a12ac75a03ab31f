using System;
using System.IO;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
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
    [Collection("ServiceLocator")]
    public sealed class PlayerUseTests : IDisposable
    {
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "moonfrost-use-" + Guid.NewGuid().ToString("N"));

        public PlayerUseTests()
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
        public void TheMoveActionWalksTheCharacterAndUseWithTheHoeTillsThePointedTile()
        {
            var characterMaster = Boot();
            Vector3 start = characterMaster.CharacterGameObject.transform.position;

            Walk(1f, 0f, 30);
            Assert.True(Vector3.Distance(start, characterMaster.CharacterGameObject.transform.position) > 0.1f);

            Assert.True(InputAction.Find("Player/Hotbar2").Perform());
            EngineLoop.Frames(1);
            Point(1f, 0f);
            Assert.True(InputAction.Find("Player/Use").Perform());
            EngineLoop.Frames(30);

            Transform statusItems = ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.StatusItems;
            Assert.NotNull(statusItems.Find("TilledSoil(Clone)"));
        }

        [Fact]
        public void InteractHarvestsTheRipeCarrotAndItsLootIsPickedUpIntoTheInventory()
        {
            Boot();
            int pickedUp = 0;
            ServiceLocator.Active.Get<EventBus>().Subscribe<GameEvent.ItemPickedUpEventArgs>(e => pickedUp++);

            Point(1f, 1f);
            Assert.True(InputAction.Find("Player/Interact").Perform());
            EngineLoop.Frames(60);

            Assert.Equal(2, pickedUp);
            Assert.True(HasItem("fbe13719fd3abcd69c779141f9eb473e", 2));
        }

        [Fact]
        public void ThePickaxeBreaksTheRockAndItsStonesArePickedUp()
        {
            Boot();
            var pickaxe = EngineLoop.Run(ServiceLocator.Active.Get<ItemDataService>().GetItemAccessor("c4f1d2a7b9e03856a1d4c7e2f9b06a31"));
            ServiceLocator.Active.Get<PlayerProfile>().AutoInventory.GenerateItem(pickaxe, 1);
            EngineLoop.Frames(2);
            int destroyed = 0;
            ServiceLocator.Active.Get<EventBus>().Subscribe<GameEvent.ItemDestroyedEventArgs>(e => destroyed++);

            Assert.True(InputAction.Find("Player/Hotbar5").Perform());
            Point(0f, 1f);
            for (int i = 0; i < 2; i++)
            {
                Assert.True(InputAction.Find("Player/Use").Perform());
                EngineLoop.Frames(30);
            }
            Assert.Equal(1, destroyed);
            EngineLoop.Frames(60);
            Assert.True(HasItem("a93e5f17c2b84d06e7f1a2c5b9d3e408", 2));
        }

        [Fact]
        public void TheHoeWearsOutWithEachUseAndBreaksAtZero()
        {
            Boot();
            Walk(1f, 0f, 30);
            Assert.True(InputAction.Find("Player/Hotbar2").Perform());
            EngineLoop.Frames(1);
            var wearout = (CALVAREN.Items.Data.WearoutData)Object.FindObjectOfType<Moonfrost.Items.Components.WearoutComponent>().GetPropertyDefinition();
            int before = wearout.DurabilityLeft;

            Point(1f, 0f);
            Assert.True(InputAction.Find("Player/Use").Perform());
            EngineLoop.Frames(30);
            Assert.Equal(before - 1, wearout.DurabilityLeft);

            wearout.DurabilityLeft = 1;
            Point(0f, 0f);
            Assert.True(InputAction.Find("Player/Use").Perform());
            EngineLoop.Frames(30);
            Assert.False(HasItem("9f30767cf9034d700cc35303a67b91a5", 1));
        }

        private static Moonfrost.Character.CharacterMaster Boot()
        {
            Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Moonfrost/Boot").WaitForCompletion());
            RunUntil(() => GameObject.Find("StartScreen(Clone)") != null);
            Click("StartScreen(Clone)/EmailInput/PlayOfflineButton");
            RunUntil(() => GameObject.Find("InfographicScreen(Clone)") != null);
            Click("InfographicScreen(Clone)/CloseButton");
            RunUntil(() => GameObject.Find("CharacterSelection(Clone)") != null);
            Click("CharacterSelection(Clone)/Characters/Farmer");
            Click("CharacterSelection(Clone)/ConfirmButton");
            var characterMaster = ServiceLocator.Active.Get<Moonfrost.Character.CharacterMaster>();
            RunUntil(() => characterMaster.CharacterGameObject != null);
            EngineLoop.Frames(30);
            return characterMaster;
        }

        private static void Walk(float x, float z, int frames)
        {
            InputAction move = InputAction.Find("Player/Move");
            Assert.True(move.Press(new Vector2(x, z)));
            EngineLoop.Frames(frames);
            move.Release();
        }

        private static void Point(float x, float z)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(x, 0f, z));
            Mouse.current.position.value = new Vector2(screen.x, screen.y);
            InputAction.Find("Player/Point").Press(new Vector2(screen.x, screen.y));
            EngineLoop.Frames(1);
        }

        private static bool HasItem(string itemId, int quantity)
        {
            var item = EngineLoop.Run(ServiceLocator.Active.Get<ItemDataService>().GetItemAccessor(itemId));
            return ServiceLocator.Active.Get<PlayerProfile>().AutoInventory.CheckInventoryHasItem(item, quantity);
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
