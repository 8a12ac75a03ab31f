/*
 * Plays the first goals from an offline start. The test pages through the infographic, picks a
 * character, tills and plants for the first goal, then crafts and claims chairs at the workbench.
 * Finally it unlocks every recipe from the debug sheet. Along the way it checks the goal tracker
 * text, the notifications, the first-time flags and the inventories after each step. UI is reached
 * by slash-separated hierarchy paths and driven through the PlaySession helpers, with RunUntil
 * caps wherever timing is open.
 */
using Moonfrost.FTUE;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using UnityDebugSheet.Runtime.Core.Scripts;
using UnityEngine;
using Xunit;

namespace Moonfrost.Tests
{
    // The goal track and the workbench played as the player does: clicks, input actions, the pointer, debug-sheet presses.
    [Collection("ServiceLocator")]
    public sealed class CraftingGoalsPlayerTests : PlaySession
    {
        /// <summary>
        /// This is the chair item's id, used to count chairs in the build and tool inventories.
        /// </summary>
        private const string Chair = "f9c1350b35179490ed36a6a0dd6850db";

        [Fact]
        public void PlantingCompletesTheFirstGoalAndTheWorkbenchCraftsTheChairOfTheSecond()
        {
            // Unlike StartSession, PlayOffline leaves the onboarding screens to the test, which
            // clicks through them itself.
            PlayOffline();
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
            // Planting's reward unlocks the WoodenChair recipe, which the second goal then needs.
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
            // The wood pickup is shown as new, but the first-time manager does not count it as
            // seen until after the first craft.
            Assert.False(firstTimes.HasSeenItem("f233a8f4362fe5c2fba429d6cc4fe2c0"));
            Assert.True(Active("Farm(Clone)/Items/Workbench_World(Clone)/FirstUse/Icon"));
            // The workbench stands at tile (0, 2). Interacting with it must clear its FirstUse
            // icon and mark it as used.
            Point(0, 2);
            Perform("Player/Interact");
            RunUntil(() => GameObject.Find("CraftingScreen(Clone)") != null);
            EngineLoop.Frames(5);
            Assert.False(Active("Farm(Clone)/Items/Workbench_World(Clone)/FirstUse/Icon"));
            Assert.True(ServiceLocator.Active.Get<FTUEManager>().FTUEItemManager.HasUsedItem("f304921969554ade9d3b16f872746fa6"));
            Assert.True(Active("Farm(Clone)/Items/Workbench_World(Clone)/Notification/NewRecipe"));
            Click("CraftingScreen(Clone)/Content/RecipeGrid/Template(Clone)");
            // Opening the recipe removes it from the unseen set, which hides the workbench's
            // NewRecipe badge.
            Assert.DoesNotContain("WoodenChair", profile.UnlockingData.UnseenRecipes);
            Assert.False(Active("Farm(Clone)/Items/Workbench_World(Clone)/Notification/NewRecipe"));
            Click("CraftingScreen(Clone)/Content/RecipePanel/Actions/CraftButton");
            EngineLoop.Frames(150);
            Assert.True(firstTimes.HasSeenItem("f233a8f4362fe5c2fba429d6cc4fe2c0"));
            // The first craft leaves 95 wood. The pair variant then takes 7 more, giving 88.
            Assert.Equal(95, profile.ToolInventory.GetItemQuantityInInventory("f233a8f4362fe5c2fba429d6cc4fe2c0"));
            Assert.True(Active("Farm(Clone)/Items/Workbench_World(Clone)/Status/Crafting"));
            int chairs = profile.BuildInventory.GetItemQuantityInInventory(Chair);

            // The test allows up to 1200 frames for the recipe's 30 seconds, until both the
            // screen's claim button and the workbench's Ready status are active.
            RunUntil(() => Active("CraftingScreen(Clone)/Content/RecipePanel/Actions/ClaimButton")
                && Active("Farm(Clone)/Items/Workbench_World(Clone)/Status/Ready"), 1200);
            Click("CraftingScreen(Clone)/Content/RecipePanel/Actions/ClaimButton");
            EngineLoop.Frames(5);
            Assert.Equal(2, profile.GoalProgression.TrackStep);
            // The claimed chair must land in the build inventory and never in the tool inventory.
            Assert.Equal((chairs + 1, 0), (profile.BuildInventory.GetItemQuantityInInventory(Chair), profile.ToolInventory.GetItemQuantityInInventory(Chair)));
            Assert.Equal("Collect wood", Text("GoalTracker(Clone)/Root/Task"));

            // The goal's reward, the Wooden Chair Pair, is the recipe's second variant: 7 wood, 50 seconds, two chairs.
            Click(Find("CraftingScreen(Clone)/Content/RecipePanel/Variants").GetChild(2)); // after the inactive template
            Assert.Equal("50s", Text("CraftingScreen(Clone)/Content/RecipePanel/Info/Time"));
            Click("CraftingScreen(Clone)/Content/RecipePanel/Actions/CraftButton");
            RunUntil(() => Active("CraftingScreen(Clone)/Content/RecipePanel/Actions/ClaimButton"), 2000);
            Click("CraftingScreen(Clone)/Content/RecipePanel/Actions/ClaimButton");
            // The first craft's single chair plus the pair's two gives chairs + 3 in total.
            Assert.Equal((88, chairs + 3), (profile.ToolInventory.GetItemQuantityInInventory("f233a8f4362fe5c2fba429d6cc4fe2c0"),
                profile.BuildInventory.GetItemQuantityInInventory(Chair)));

            // The Crafting page unlocks the rest.
            DebugSheet.Instance.PopPage(true);
            Press("Crafting");
            Press("Unlock All Recipes");
            Assert.Contains("CarrotSeeds", profile.UnlockingData.Recipes);
        }

        /// <summary>
        /// This one-argument Press fills the shared helper's other two parameters with null and 5.
        /// </summary>
        private static void Press(string label) => Press(label, null, 5);
    }
}
