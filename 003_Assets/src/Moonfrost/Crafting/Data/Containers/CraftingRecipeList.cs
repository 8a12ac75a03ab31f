/*
 * Asset that names a set of crafting recipes by ID, with a display name and a category-filter
 * flag; crafting sites pass it to their UI and match unseen recipes against RecipeIdArray.
 */
using UnityEngine;

namespace Moonfrost.Crafting.Data.Containers
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "CraftingRecipeList", menuName = "Moonfrost/Crafting/CraftingSiteRecipeList")]
	public class CraftingRecipeList : ScriptableObject
	{
		#region Variables

		[SerializeField] private string   m_name;
		[SerializeField] private string[] m_recipeIdArray;
		[SerializeField] private bool _enableCategotyFilters;

		#endregion // Variables

		#region Properties

		public bool EnableCategotyFilters => _enableCategotyFilters;
		public string   Name          => m_name;
		public string[] RecipeIdArray => m_recipeIdArray;

		#endregion // Properties
	}
}
