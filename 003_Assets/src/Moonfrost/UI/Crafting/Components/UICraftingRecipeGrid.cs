/*
 * Builds the crafting recipe list from pooled button instances and tracks which one is
 * highlighted. Init stores the selection callback and services. Each Refresh returns every
 * previous button to the pool and takes one per recipe, in array order. For each button it works
 * out a status that merges the recipe's own state with its variants', and it highlights the entry
 * matching the selected recipe or that recipe's variant parent. Clicks come back through
 * OnButtonSelected, which moves the highlight and forwards the recipe to the Init callback.
 */
using CALVAREN.PlayerData;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using System;
using System.Collections.Generic;
using CALVAREN.Items.Data;
using UnityEngine;
using UnityEngine.Pool;

namespace Moonfrost.UI.Crafting.Components
{
	public class UICraftingRecipeGrid : MonoBehaviour
	{
		[SerializeField]
		private UICraftingRecipeButton m_recipeButtonTemplate;
		[SerializeField]
		private RectTransform m_container;

		private IGameTime _gameTime;
		private IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;

		private IObjectPool<UICraftingRecipeButton> _craftingRecipeButtonPool;

		private Action<CraftingRecipeDefinition> _onButtonSelected;

		/// <summary>
		/// Buttons currently taken from the pool, in display order. Their list index matches the
		/// index each button reports when pressed.
		/// </summary>
		private List<UICraftingRecipeButton> _instancedButtons = new List<UICraftingRecipeButton>();

		private bool _initialised;

		/// <summary>
		/// Hiding the template keeps it out of the list. Because Instantiate copies its inactive
		/// state, new instances stay hidden until the pool activates them.
		/// </summary>
		private void Awake()
		{
			if(m_recipeButtonTemplate != null)
			{
				m_recipeButtonTemplate.gameObject.SetActive(false);
			}
		}
		public void Init(Action<CraftingRecipeDefinition> onButtonSelected, IGameTime gameTime, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
		{
			_onButtonSelected = onButtonSelected;
			_gameTime = gameTime;
			_itemAccessorLoader = itemAccessorLoader;
		}

		/// <summary>
		/// Init should run first, because buttons receive the stored loader and the status uses the
		/// stored game time.
		/// </summary>
		public void Refresh(CraftingRecipeDefinition[] recipeArray, Dictionary<string, List<CraftingRecipeDefinition>> recipeVariants, CraftingRecipeDefinition selectedRecipe, CraftingProgress craftingProgress, IInventoryProvider inputInventory, UnlockingData unlocks)
		{
			CheckPoolInitialized();
			ClearButtons();

			if(recipeArray != null)
			{
                // siblingIndex always equals i here. Setting it reorders reused pooled objects so
                // the layout follows the order of recipeArray.
                int siblingIndex = 0;
				for(var i = 0; i < recipeArray.Length; i++)
				{
					var recipeItem = recipeArray[i];
					var recipeButton = _craftingRecipeButtonPool.Get();
                    recipeButton.transform.SetSiblingIndex(siblingIndex);
					UICraftingRecipeButtonStatus buttonStatus = GetButtonStatus(recipeItem, recipeVariants, craftingProgress, inputInventory, unlocks);
					// Every button starts unselected, and the match below then highlights one.
					recipeButton.Setup(siblingIndex, _itemAccessorLoader, recipeItem, recipeVariants, false, buttonStatus, OnButtonSelected, unlocks);
					_instancedButtons.Add(recipeButton);
					// A selected variant highlights its parent's button. If there is no
					// VariantParent, the recipe must be the same object; otherwise the entry whose
					// Id equals VariantParent is picked. Example: selecting variant B2 whose
					// parent is B highlights B.
					if(string.IsNullOrEmpty(selectedRecipe.VariantParent) ? recipeItem == selectedRecipe : recipeItem.Id == selectedRecipe.VariantParent)
					{
						SetSelectedIndex(i);
					}
					siblingIndex++;
				}
			}
		}

		public void RefreshNewIcons()
		{
			for(int i = 0; i < _instancedButtons.Count; i++)
			{
				_instancedButtons[i].RefreshNewIcon();
			}
		}

		private void SetSelectedIndex(int selectedIndex)
		{
			for(int i = 0; i < _instancedButtons.Count; i++)
			{
				UICraftingRecipeButton button = _instancedButtons[i];
				bool selected = selectedIndex == i;
				button.SetSelected(selected);
			}
		}

		/// <summary>
		/// Clicks arrive with the index given in Setup, which is an index into _instancedButtons.
		/// </summary>
		private void OnButtonSelected(int buttonIndex, CraftingRecipeDefinition craftingRecipeDefinition)
		{
			SetSelectedIndex(buttonIndex);
			if(_onButtonSelected != null)
			{
				_onButtonSelected(craftingRecipeDefinition);
			}
		}

		private void CheckPoolInitialized()
		{
			if(!_initialised)
			{
				// The pool is created on the first Refresh, with collection checks on, an initial
				// capacity of 10 and at most 10000 objects kept.
				_craftingRecipeButtonPool = new ObjectPool<UICraftingRecipeButton>(CreateUICraftingRecipeButton, OnTakeFromPool, OnReturnToPool, OnDestroyPoolObject, true, 10, 10000);
				_initialised = true;
			}
		}

		/// <summary>
		/// Releasing each button deactivates it through OnReturnToPool. Clearing the list keeps the
		/// next Refresh from releasing the same buttons again.
		/// </summary>
		private void ClearButtons()
		{
			foreach(var button in _instancedButtons)
			{
				_craftingRecipeButtonPool.Release(button);
			}
			_instancedButtons.Clear();
		}

		private UICraftingRecipeButton CreateUICraftingRecipeButton()
		{
			return Instantiate(m_recipeButtonTemplate, m_container);
		}

		private void OnTakeFromPool(UICraftingRecipeButton button)
		{
			button.gameObject.SetActive(true);
		}

		private void OnReturnToPool(UICraftingRecipeButton button)
		{
			button.gameObject.SetActive(false);
		}

		private void OnDestroyPoolObject(UICraftingRecipeButton button)
		{
			Destroy(button.gameObject);
		}

		/// <summary>
		/// A variant that is InProgress or Claimable always wins, while a Ready variant replaces
		/// only Locked or Unavailable. Example: main Locked with a Ready variant gives Ready, and
		/// main InProgress with a Ready variant stays InProgress. A variant status of Unavailable,
		/// which is also returned when there are no variants, leaves the main status as it is.
		/// </summary>
		private UICraftingRecipeButtonStatus GetButtonStatus(CraftingRecipeDefinition recipeDefinition, Dictionary<string, List<CraftingRecipeDefinition>> recipeVariants, CraftingProgress craftingProgress, IInventoryProvider inputInventory, UnlockingData unlocks)
		{
			UICraftingRecipeButtonStatus recipeStatus = UICraftingUtils.GetButtonStatus(_gameTime, recipeDefinition, craftingProgress, inputInventory, unlocks);
			UICraftingRecipeButtonStatus variantsStatus = UICraftingUtils.CheckVariantsStatus(_gameTime, recipeDefinition, recipeVariants, craftingProgress, inputInventory, unlocks);

			switch(variantsStatus)
			{
				// variants has higher priority
				case UICraftingRecipeButtonStatus.InProgress:
				case UICraftingRecipeButtonStatus.Claimable:
					return variantsStatus;

				case UICraftingRecipeButtonStatus.Ready:
				{
					// a ready variant only overrides a main recipe that cannot be crafted
					if(recipeStatus == UICraftingRecipeButtonStatus.Unavailable || recipeStatus == UICraftingRecipeButtonStatus.Locked)
					{
						return variantsStatus;
					}
					return recipeStatus;
				}
			}

			return recipeStatus;
		}
	}
}
