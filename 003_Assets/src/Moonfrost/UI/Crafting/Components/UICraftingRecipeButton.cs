/*
 * Draws one recipe entry in the crafting grid and reports clicks back to it. Setup stores the
 * index, recipe, variant map and unlocks. It then sets the name, thumbnail, selection highlight,
 * status overlay and "new" badge. Pooled buttons go through Setup again on every grid refresh. A
 * press sends the stored index and recipe to the selection callback, then re-evaluates the badge
 * against the shared unlocking data.
 */
using CALVAREN.PlayerData;
using System;
using System.Collections.Generic;
using CALVAREN.Items.Data;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.Crafting.Components
{
	public class UICraftingRecipeButton : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI _recipeName;
		[SerializeField]
		private Image _recipeImage;
		[SerializeField]
		private Image _selectedImage;
		[SerializeField]
		private RectTransform _lockedOverlay;
		[SerializeField]
		private RectTransform _unavailableOverlay;
		[SerializeField]
		private RectTransform _inProgressOverlay;
		[SerializeField]
		private RectTransform _claimableOverlay;

		[SerializeField]
		private GameObject _newIcon;

		/// <summary>
		/// Position in the grid, passed back on press so the grid can move its highlight.
		/// </summary>
		private int _buttonIndex;
		private IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;
		private CraftingRecipeDefinition _craftingRecipeDefinition;
		private Action<int, CraftingRecipeDefinition> _onButtonSelected;
		private Dictionary<string, List<CraftingRecipeDefinition>> _recipeVariants;
		private UnlockingData _unlocks;

		/// <summary>
		/// Each status overlay is toggled by comparing against buttonStatus, so at most one of the
		/// four is active, and none is active for Ready. With a null recipeDefinition, only the
		/// fields and the callback are stored.
		/// </summary>
		public void Setup(int buttonIndex, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader, CraftingRecipeDefinition recipeDefinition, Dictionary<string, List<CraftingRecipeDefinition>> recipeVariants, bool selected, UICraftingRecipeButtonStatus buttonStatus, Action<int, CraftingRecipeDefinition> onButtonSelected, UnlockingData unlocks)
		{
			_buttonIndex = buttonIndex;
			_itemAccessorLoader = itemAccessorLoader;
			_craftingRecipeDefinition = recipeDefinition;
			_recipeVariants = recipeVariants;
			_unlocks = unlocks;
			if(recipeDefinition != null)
			{
				SetupName(recipeDefinition);
				SetupImage(recipeDefinition);

				SetSelected(selected);
				SetLocked(buttonStatus == UICraftingRecipeButtonStatus.Locked);
				SetUnavailable(buttonStatus == UICraftingRecipeButtonStatus.Unavailable);
				SetInProgress(buttonStatus == UICraftingRecipeButtonStatus.InProgress);
				SetClaimable(buttonStatus == UICraftingRecipeButtonStatus.Claimable);

				SetNewIcon(recipeDefinition, recipeVariants, unlocks);
			}
			_onButtonSelected = onButtonSelected;
		}

		/// <summary>
		/// Public so the grid can move the highlight between buttons without a full Setup.
		/// </summary>
		public void SetSelected(bool selected)
		{
			if(_selectedImage != null)
			{
				_selectedImage.gameObject.SetActive(selected);
			}
		}

		private void SetUnavailable(bool unavailable)
		{
			if(_unavailableOverlay != null)
			{
				_unavailableOverlay.gameObject.SetActive(unavailable);
			}
		}

		private void SetLocked(bool locked)
		{
			if(_lockedOverlay != null)
			{
				_lockedOverlay.gameObject.SetActive(locked);
			}
		}

		private void SetInProgress(bool inProgress)
		{
			if(_inProgressOverlay != null)
			{
				_inProgressOverlay.gameObject.SetActive(inProgress);
			}
		}

		private void SetClaimable(bool claimable)
		{
			if(_claimableOverlay != null)
			{
				_claimableOverlay.gameObject.SetActive(claimable);
			}
		}

		/// <summary>
		/// Returns early when no badge is assigned, or when Setup has not yet stored a recipe and
		/// unlocks.
		/// </summary>
		public void RefreshNewIcon()
		{
			if(_newIcon == null || _craftingRecipeDefinition == null || _unlocks == null) return;

			SetNewIcon(_craftingRecipeDefinition, _recipeVariants, _unlocks);
		}

		/// <summary>
		/// The badge shows if the recipe itself is unseen, or failing that, if any variant listed
		/// under its Id is unseen. Example: if recipe A is unseen, the badge shows. If A is seen
		/// but variant A2 is in UnseenRecipes, it also shows. If A and all its variants are seen,
		/// or A has no entry, it is hidden.
		/// </summary>
		private void SetNewIcon(CraftingRecipeDefinition recipeDefinition, Dictionary<string, List<CraftingRecipeDefinition>> recipeVariants, UnlockingData unlocks)
		{
			if(_newIcon != null)
			{
				var showIcon = unlocks.UnseenRecipes.Contains(recipeDefinition.Id);
				if(!showIcon && recipeVariants.TryGetValue(recipeDefinition.Id, out var variants))
				{
					foreach(var variant in variants)
					{
						if(unlocks.UnseenRecipes.Contains(variant.Id))
						{
							showIcon = true;
							break;
						}
					}
				}
				_newIcon.SetActive(showIcon);
			}
		}

		public void OnButtonPressed()
		{
			if(_onButtonSelected != null)
			{
				_onButtonSelected(_buttonIndex, _craftingRecipeDefinition);
			}
			// Runs after the callback, so any change the callback makes to UnseenRecipes appears
			// on this button right away.
			SetNewIcon(_craftingRecipeDefinition, _recipeVariants, _unlocks);
		}

		private void SetupName(CraftingRecipeDefinition recipeDefinition)
		{
			if(_recipeName != null)
			{
				// An empty LocalizedString hides the label instead of looking up a string.
				var active = !recipeDefinition.RecipeName.IsEmpty;
				_recipeName.gameObject.SetActive(active);
				if(active)
				{
					_recipeName.text = recipeDefinition.RecipeName.GetLocalizedString();
				}
			}
		}

		private void SetupImage(CraftingRecipeDefinition recipeDefinition)
		{
			if(_recipeImage != null)
			{
				// The thumbnail comes from the first output only. A recipe with no outputs hides
				// the image, and a null ItemAccessor leaves the sprite null.
				var active = recipeDefinition.Outputs != null && recipeDefinition.Outputs.Length > 0;
				_recipeImage.gameObject.SetActive(active);
				if(active)
				{
					var firstOutput = recipeDefinition.Outputs[0];

					_recipeImage.sprite = firstOutput.ItemAccessor?.Thumbnail;
				}
			}
		}
	}
}
