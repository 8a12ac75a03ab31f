/*
 * Serializable record of one crafter's progress at one crafting site: a list of recipe progress
 * entries that can be listed, searched by recipe ID, added, removed and tested for emptiness.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Moonfrost.Crafting.Data.Objects
{
	[System.Serializable]
	public class CraftingProgress
	{
		[field: SerializeField] public string CrafterID { get; }
		[field: SerializeField] public string CraftingSiteID { get; }

		#region Variables

		[SerializeField] private List<CraftingRecipeProgress> m_recipeProgressList = new();

		#endregion // Variables

		public CraftingRecipeProgress[] GetRecipeProgressArray()
		{
			// Returns a copy, so callers can change the array without affecting the stored list.
			return m_recipeProgressList.ToArray();
		}

		public CraftingRecipeProgress GetRecipeProgress(string recipeID)
		{
			// Linear search that returns the first entry whose RecipeId matches, or null when none
			// does.
			foreach (var craftingProgress in m_recipeProgressList)
			{
				if (craftingProgress.RecipeId == recipeID)
				{
					return craftingProgress;
				}
			}

			return null;
		}

		public void AddRecipeProgress(CraftingRecipeProgress recipeProgress)
		{
			m_recipeProgressList.Add(recipeProgress);
		}

		public void RemoveRecipeProgress(CraftingRecipeProgress recipeProgress)
		{
			// Removes only the first matching entry and does nothing if it is absent.
			m_recipeProgressList.Remove(recipeProgress);
		}

		/// <summary>
		/// IMPORTANT: DON'T REMOVE CRAFTING PROGRESS FROM DICTIONARY IF EMPTY, WILL PURGE DATA WHEN PLAYER DISCONNECT
		/// Determines if the objects content is empty
		/// </summary>
		public bool IsEmpty()
		{
			return m_recipeProgressList == null || m_recipeProgressList.Count <= 0;
		}
	}
}
