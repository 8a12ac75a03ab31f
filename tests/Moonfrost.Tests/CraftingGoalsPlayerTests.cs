using System;
using System.IO;
using System.Linq;
using Moonfrost.FTUE;
using Moonfrost.PlayerData;
using Moonfrost.PlayerData.Goals;
using Moonfrost.Services;
using TMPro;
using UnityDebugSheet.Runtime.Core.Scripts;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Moonfrost.Tests
{
    // The goal track and the workbench played as the player does: clicks, input actions, the pointer, debug-sheet presses.
    [Collection("ServiceLocator")]
    public sealed class CraftingGoalsPlayerTests : IDisposable
    {
        private const string Chair = "f9c1350b35179490ed36a6a0dd6850db";
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "moonfrost-craft-" + Guid.NewGuid().ToString("N"));

        public CraftingGoalsPlayerTests()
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
        public void PlantingCompletesTheFirstGoalAndTheWorkbenchCraftsTheChairOfTheSecond()
        {
            Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("Moonfrost/Boot").WaitForCompletion());
            RunUntil(() => GameObject.Find("StartScreen(Clone)") != null);
            Click("StartScreen(Clone)/EmailInput/PlayOfflineButton");
            RunUntil(() => GameObject.Find("InfographicScreen(Clone)") != null);
            Click("InfographicScreen(Clone)/NextButton");
            Assert.Equal("Goals and crafting", Text("InfographicScreen(Clone)/Title"));
            Assert.True(ServiceLocator.Active.Get<FTUEManager>().InfographicSeen);
            Click("InfographicScreen(Clone)/CloseButton");
            RunUntil(() => GameObject.Find("CharacterSelection(Clone)") != null);
            Click("CharacterSelection(Clone)/Characters/Farmer");
            Click("CharacterSelection(Clone)/ConfirmButton");
            RunUntil(() => Text("GoalTracker(Clone)/Root/Task") == "Plant carrot seeds");
            EngineLoop.Frames(60);

            // Till two tiles with the hoe, then plant the seeds there: the first goal is done.
            foreach (string hotbar in new[] { "Player/Hotbar2", "Player/Hotbar3" })
            {
                Perform(hotbar);
                foreach (int x in new[] { 1, 2 })
                {
                    Point(x, 0);
                    Perform("Player/Use");
                    EngineLoop.Frames(60);
                }
            }
            PlayerProfile profile = ServiceLocator.Active.Get<PlayerProfile>();
            Assert.Equal("Craft a wooden chair", Text("GoalTracker(Clone)/Root/Task"));
            Assert.Contains("WoodenChair", profile.UnlockingData.Recipes);
            Assert.Equal("Wooden Chair", Text("GoalAchievedPopup(Clone)/Rewards/RewardTemplate(Clone)/Name"));
            Click("GoalAchievedPopup(Clone)/CloseButton");

            // Wood from the debug sheet, then the workbench: craft, wait the recipe's 30 seconds, claim.
            Press("Items");
            Press("Add Item");
            Press("0 - Wood");
            Assert.Equal("Wood", Text("SideNotifications(Clone)/Container/Pickup(Clone)/Label"));
            Assert.True(Active("SideNotifications(Clone)/Container/Pickup(Clone)/New"));
            FTUEItemManager firstTimes = ServiceLocator.Active.Get<FTUEManager>().FTUEItemManager;
            Assert.False(firstTimes.HasSeenItem("f233a8f4362fe5c2fba429d6cc4fe2c0"));
            Assert.True(Active("Farm(Clone)/Items/Workbench_World(Clone)/FirstUse/Icon"));
            Point(0, 2);
            Perform("Player/Interact");
            RunUntil(() => GameObject.Find("CraftingScreen(Clone)") != null);
            EngineLoop.Frames(5);
            Assert.False(Active("Farm(Clone)/Items/Workbench_World(Clone)/FirstUse/Icon"));
            Assert.True(ServiceLocator.Active.Get<FTUEManager>().FTUEItemManager.HasUsedItem("f304921969554ade9d3b16f872746fa6"));
            Assert.True(Active("Farm(Clone)/Items/Workbench_World(Clone)/Notification/NewRecipe"));
            Click("CraftingScreen(Clone)/Content/RecipeGrid/Template(Clone)");
            Assert.DoesNotContain("WoodenChair", profile.UnlockingData.UnseenRecipes);
            Assert.False(Active("Farm(Clone)/Items/Workbench_World(Clone)/Notification/NewRecipe"));
            Click("CraftingScreen(Clone)/Content/RecipePanel/Actions/CraftButton");
            EngineLoop.Frames(150);
            Assert.True(firstTimes.HasSeenItem("f233a8f4362fe5c2fba429d6cc4fe2c0"));
            Assert.Equal(95, profile.ToolInventory.GetItemQuantityInInventory("f233a8f4362fe5c2fba429d6cc4fe2c0"));
            Assert.True(Active("Farm(Clone)/Items/Workbench_World(Clone)/Status/Crafting"));
            int chairs = profile.BuildInventory.GetItemQuantityInInventory(Chair);

            RunUntil(() => Active("CraftingScreen(Clone)/Content/RecipePanel/Actions/ClaimButton")
                && Active("Farm(Clone)/Items/Workbench_World(Clone)/Status/Ready"), 1200);
            Click("CraftingScreen(Clone)/Content/RecipePanel/Actions/ClaimButton");
            EngineLoop.Frames(5);
            Assert.Equal(2, profile.GoalProgression.TrackStep);
            Assert.Equal((chairs + 1, 0), (profile.BuildInventory.GetItemQuantityInInventory(Chair), profile.ToolInventory.GetItemQuantityInInventory(Chair)));
            Assert.Equal("Collect wood", Text("GoalTracker(Clone)/Root/Task"));

            // The Crafting page unlocks the rest.
            DebugSheet.Instance.PopPage(true);
            Press("Crafting");
            Press("Unlock All Recipes");
            Assert.Contains("CarrotSeeds", profile.UnlockingData.Recipes);
        }

        private static void RunUntil(Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                PlayerLoopRunner.RunFrame();
            }
            Assert.True(done(), "not reached in " + maxFrames + " frames");
        }

        private static Transform Find(string path) =>
            GameObject.Find(path.Substring(0, path.IndexOf('/')))?.transform.Find(path.Substring(path.IndexOf('/') + 1));

        private static bool Active(string path) => Find(path)?.gameObject.activeInHierarchy == true;

        private static string Text(string path) => Find(path)?.GetComponent<TextMeshProUGUI>().text;

        private static void Click(string path)
        {
            Find(path).GetComponent<Button>().onClick.Invoke();
            PlayerLoopRunner.RunFrame();
        }

        private static void Perform(string action)
        {
            Assert.True(InputAction.Find(action).Perform());
            EngineLoop.Frames(2);
        }

        private static void Point(float x, float z)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(x, 0f, z));
            Mouse.current.position.value = new Vector2(screen.x, screen.y);
            InputAction.Find("Player/Point").Press(new Vector2(screen.x, screen.y));
            EngineLoop.Frames(1);
        }

        private static void Press(string label)
        {
            DebugSheet.Instance.CurrentPage.Cells.First(c => c.Label == label).Press();
            EngineLoop.Frames(5);
        }
    }
}
