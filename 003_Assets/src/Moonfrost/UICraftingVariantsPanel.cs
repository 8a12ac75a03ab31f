/*
 * Lists the variant recipes of a crafting recipe as pooled buttons. Setup builds a pool and
 * returns the previous buttons to it. It then takes one button for the variant parent, when given,
 * and one per variant. Each button gets a status from UICraftingUtils and a selected flag when it
 * is the selected recipe. Buttons are unparented while taken from the pool and reattached to the
 * container after setup, so they appear in the order they were taken. With no variants, the panel
 * hides itself and shows no parent button.
 */
using System;
using System.Collections.Generic;
using CALVAREN.PlayerData;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.UI.Crafting;
using Moonfrost.UI.Crafting.Components;
using Moonfrost.PlayerData;
using UnityEngine;
using UnityEngine.Pool;

namespace Moonfrost
{
    public class UICraftingVariantsPanel : MonoBehaviour
    {
        [SerializeField]
        private Transform _buttonContainer;

        [SerializeField]
        private UICraftingVariantsButton _buttonPrefab;

        private ObjectPool<UICraftingVariantsButton> _buttonPool;
        private List<UICraftingVariantsButton> _variantsList = new();
        private UICraftingVariantsButton _variantParent;

        public void Setup(IGameTime gameTime,
                CraftingRecipeDefinition selectedRecipe,
                Action<CraftingRecipeDefinition> onButtonSelected,
                CraftingRecipeDefinition variantParentRecipe,
                List<CraftingRecipeDefinition> variants,
                CraftingProgress craftingProgress,
                IInventoryProvider inventory,
                UnlockingData unlockingData)
        {
            // Pool with collection checks on, default capacity 5 and maximum size 10. Buttons
            // released while 10 are already pooled are destroyed instead of kept.
            _buttonPool = new ObjectPool<UICraftingVariantsButton>(CreatePooledButton, OnTakeButtonFromPool,
                    OnReturnButtonToPool, OnDestroyPooledButton, true, 5, 10);
            
            ClearPanel();
            SetupButtons(gameTime, selectedRecipe, onButtonSelected, variantParentRecipe, variants, craftingProgress, inventory, unlockingData);
        }

        private void ClearPanel()
        {
            if (_variantParent != null)
            {
                _buttonPool.Release(_variantParent);
                _variantParent = null;
            }

            // The parent button is released before the variant buttons, and the list is cleared so
            // the next setup starts empty.
            foreach (var button in _variantsList)
            {
                _buttonPool.Release(button);
            }
            _variantsList.Clear();
        }

        private void SetupButtons(IGameTime gameTime,
                CraftingRecipeDefinition selectedRecipe,
                Action<CraftingRecipeDefinition> onButtonSelected,
                CraftingRecipeDefinition variantParentRecipe,
                List<CraftingRecipeDefinition> variants,
                CraftingProgress craftingProgress,
                IInventoryProvider inventory,
                UnlockingData unlockingData)
        {
            // Matches a non-null list with at least one entry; null and empty lists both take the
            // hide branch.
            if (variants is { Count: > 0 })
            {
                if (variantParentRecipe != null)
                {
                    _variantParent = _buttonPool.Get();
                    UICraftingRecipeButtonStatus variantParentStatus =
                        UICraftingUtils.GetButtonStatus(gameTime, variantParentRecipe, craftingProgress, inventory, unlockingData);
                    // Selection is decided by reference equality between recipe definitions.
                    _variantParent.Setup(variantParentRecipe, selectedRecipe == variantParentRecipe, onButtonSelected, variantParentStatus, unlockingData);
                    // Passing true keeps the world position while moving the button under the
                    // container, where it is added as the last child.
                    _variantParent.gameObject.transform.SetParent(_buttonContainer, true);
                }

                gameObject.SetActive(true);
                foreach (CraftingRecipeDefinition variantRecipe in variants)
                {
                    UICraftingVariantsButton variantButton = _buttonPool.Get();

                    UICraftingRecipeButtonStatus status =
                        UICraftingUtils.GetButtonStatus(gameTime, variantRecipe, craftingProgress, inventory, unlockingData);

                    variantButton.Setup(variantRecipe, variantRecipe == selectedRecipe, onButtonSelected, status, unlockingData);
                    variantButton.gameObject.transform.SetParent(_buttonContainer, true);
                    _variantsList.Add(variantButton);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private UICraftingVariantsButton CreatePooledButton()
        {
            // New buttons start inactive inside the container until the pool hands them out.
            UICraftingVariantsButton button = Instantiate(_buttonPrefab, _buttonContainer);
            button.gameObject.SetActive(false);
            return button;
        }

        private void OnTakeButtonFromPool(UICraftingVariantsButton button)
        {
            button.gameObject.SetActive(true);
            // Taken buttons are detached from the container and reattached by SetupButtons once
            // configured.
            button.gameObject.transform.SetParent(null);
        }

        private void OnReturnButtonToPool(UICraftingVariantsButton button)
        {
            button.gameObject.SetActive(false);
        }

        private void OnDestroyPooledButton(UICraftingVariantsButton button)
        {
            Destroy(button.gameObject);
        }
    }
}
