/*
 * Carries what a crafting view needs when it opens: the crafter and crafting site ids, the site's
 * localized name and icon, and its recipe list. Values are set once in the constructor and exposed
 * through get-only properties, so this class offers no way to change them later.
 */
using Moonfrost.Crafting.Data.Containers;
using UnityEngine;
using UnityEngine.Localization;

namespace Moonfrost.UI.Crafting
{
	public class CraftingDefaultViewPayload : UIDataDefinition
	{
		private string m_crafterId;
		private string m_craftingSiteId;
		private LocalizedString m_craftingSiteName;
		private Sprite m_craftingSiteIcon;

		private CraftingRecipeList m_recipeList;

		public CraftingDefaultViewPayload(string crafterId, string craftingSiteId, LocalizedString craftingSiteName, Sprite craftingSiteIcon, CraftingRecipeList recipeList)
		{
			m_crafterId = crafterId;
			m_craftingSiteId = craftingSiteId;
			m_craftingSiteName = craftingSiteName;
			m_craftingSiteIcon = craftingSiteIcon;
			m_recipeList = recipeList;
		}

		public string CrafterId
		{
			get { return m_crafterId; }
		}

		public string CraftingSiteId
		{
			get { return m_craftingSiteId; }
		}

		public LocalizedString CraftingSiteName
		{
			get { return m_craftingSiteName; }
		}

		public Sprite CraftingSiteIcon
		{
			get { return m_craftingSiteIcon; }
		}

		public CraftingRecipeList RecipeList
		{
			get { return m_recipeList; }
		}
	}
}
