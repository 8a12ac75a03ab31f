/*
 * Tracks unlocked recipes, doors, and wall and floor skins as lists of ids, plus recipes that are
 * unlocked but not yet viewed. UnlockRecipe and MarkRecipeSeen raise OnRecipSeenChange so
 * listeners can refresh unseen markers, and goal rewards enter through AddUnlockedBy.
 */
using Moonfrost.PlayerData.Goals;
using System;
using System.Collections.Generic;

namespace Moonfrost.PlayerData
{
    [Serializable]
    public class UnlockingData
    {
        public List<string> Recipes;
        public List<string> UnseenRecipes;
        public List<string> Doors;
        public List<string> WallSkins;
        public List<string> FloorSkins;
        public Action<string> OnRecipSeenChange;

        public UnlockingData(string serialised)
        {
            Recipes = new List<string>();
            UnseenRecipes = new List<string>();
            Doors = new List<string>();
            WallSkins = new List<string>();
            FloorSkins = new List<string>();
            if (string.IsNullOrEmpty(serialised))
                return;
            // Only Recipes is restored from the string: "a,b" yields "a" and "b", while the other
            // lists start empty.
            var serialisedRecipe = serialised.Split(',');
            Recipes.AddRange(serialisedRecipe);
        }

        public void UnlockRecipe(string recipeId)
        {
            if (!Recipes.Contains(recipeId))
            {
                Recipes.Add(recipeId);
                // A recipe becomes unseen only on its first unlock; unlocking it again changes
                // nothing and raises no event.
                UnseenRecipes.AddDistinct(recipeId);
                OnRecipSeenChange?.Invoke(recipeId);
            }
        }

        public void UnlockWallSkin(string wallSkinId)
        {
            if (!WallSkins.Contains(wallSkinId))
            {
                WallSkins.Add(wallSkinId);
            }
        }

        public void MarkRecipeSeen(string recipeId)
        {
            UnseenRecipes.Remove(recipeId);
            // Raises the event even when the id was not in UnseenRecipes.
            OnRecipSeenChange?.Invoke(recipeId);
        }

        public void UnlockFloorSkin(string floorSkinId)
        {
            if (!FloorSkins.Contains(floorSkinId))
            {
                FloorSkins.Add(floorSkinId);
            }
        }

        public void AddUnlockedBy(PlayerGoal goal)
        {
            GoalUnlockCollection unlocks = goal.Rewards.Unlocks;
            unlocks.Doors.ForEach(x => { Doors.AddDistinct(x); });
            // Recipes go through UnlockRecipe so that they also become unseen and raise the event;
            // doors and skins are added without duplicates and without any event.
            unlocks.Recipes.ForEach(x => { UnlockRecipe(x); });
            unlocks.Walls.ForEach(x => { WallSkins.AddDistinct(x); });
            unlocks.Floors.ForEach(x => { FloorSkins.AddDistinct(x); });
        }
    }
}
