/*
 * Shows one crafting recipe as a selectable variant tile. Setup stores the recipe, the selection
 * callback and the unlock data, chooses the sprite, and turns on at most one status overlay. Ready
 * turns them all off. OnButtonPressed passes the stored recipe to the callback, so Setup must run
 * before any press. The unseen badge is recomputed from the unlock data after Setup and again
 * after each press, so a callback that changes UnseenRecipes shows up at once.
 */
using System;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.PlayerData;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.Crafting.Components
{
	/// <summary>One recipe of a variant group in the crafting screen: its picture, selection, status overlays and unseen badge.</summary>
	public class UICraftingVariantsButton : MonoBehaviour
	{
		[SerializeField]
		private Image _variantImage;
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

		private CraftingRecipeDefinition _recipeDefinition;
		private Action<CraftingRecipeDefinition> _onButtonSelected;
		private UnlockingData _unlocks;

		public void Setup(CraftingRecipeDefinition recipeDefinition, bool selected, Action<CraftingRecipeDefinition> onButtonSelected, UICraftingRecipeButtonStatus buttonStatus, UnlockingData unlocks)
		{
			_recipeDefinition = recipeDefinition;
			_onButtonSelected = onButtonSelected;
			_unlocks = unlocks;

			if (_variantImage != null)
			{
				// Uses the recipe's own variant sprite first, then the first output's thumbnail.
				// It clears the image when there are no outputs, Outputs is null, or the first
				// output has no item accessor.
				_variantImage.sprite = recipeDefinition.VariantSprite != null ? recipeDefinition.VariantSprite
					: recipeDefinition.Outputs is { Length: > 0 } ? recipeDefinition.Outputs[0].ItemAccessor?.Thumbnail : null;
			}
			SetActive(_selectedImage, selected);
			SetActive(_lockedOverlay, buttonStatus == UICraftingRecipeButtonStatus.Locked);
			SetActive(_unavailableOverlay, buttonStatus == UICraftingRecipeButtonStatus.Unavailable);
			SetActive(_inProgressOverlay, buttonStatus == UICraftingRecipeButtonStatus.InProgress);
			SetActive(_claimableOverlay, buttonStatus == UICraftingRecipeButtonStatus.Claimable);
			RefreshNewIcon();
		}

		public void OnButtonPressed()
		{
			_onButtonSelected?.Invoke(_recipeDefinition);
			RefreshNewIcon();
		}

		private void RefreshNewIcon()
		{
			if (_newIcon != null)
			{
				// The badge shows only when the unlock data, its unseen set and a recipe are all
				// present and the set contains this recipe's Id. If any of them is missing, the
				// badge is hidden.
				_newIcon.SetActive(_unlocks?.UnseenRecipes != null && _recipeDefinition != null && _unlocks.UnseenRecipes.Contains(_recipeDefinition.Id));
			}
		}

		/// <summary>
		/// Skips unassigned references, so a prefab that lacks some overlay or the selection image
		/// does not throw here.
		/// </summary>
		private static void SetActive(Component component, bool active)
		{
			if (component != null)
			{
				component.gameObject.SetActive(active);
			}
		}
	}
}
