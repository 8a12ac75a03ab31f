/*
 * Serializable record of one started craft: the recipe ID, the game timestamp it started at and
 * its final crafting duration, all set by the constructor and read-only from outside.
 */
using Moonfrost.Services;

using UnityEngine;

namespace Moonfrost.Crafting.Data.Objects
{
	[System.Serializable]
	public class CraftingRecipeProgress
	{
		[field: SerializeField] public string RecipeId             { get; private set; }
		[field: SerializeField] public GameTimestamp StartTime               { get; private set; }
		[field: SerializeField] public int    FinalCraftingDuration { get; private set; }

		public CraftingRecipeProgress(string recipeID, GameTimestamp startTime, int finalCraftingDuration)
		{
			RecipeId             = recipeID;
			StartTime       = startTime;
			FinalCraftingDuration = finalCraftingDuration;
		}
	}
}
