/*
 * Assembles the detail view of one selected crafting recipe from its child components: the info
 * panel, the variants panel, the input requirements and the action container. Setup passes the
 * shared recipe, progress, inventory, clock and item loader to each child in a fixed order, and
 * every child reference is optional. Whether the inputs or a locked notice appear depends on
 * CraftStartValidator's verdict for the recipe. StopUpdating passes down to the action container
 * so its countdown can be halted.
 */
namespace Moonfrost.UI.Crafting.Components
{
    using System;
    using Moonfrost.Crafting.Data.Objects;
    using Moonfrost.Crafting.Workers.Validators;
    using Moonfrost.Items.Data;
    using Moonfrost.PlayerData;
    using System.Collections.Generic;
    using Moonfrost.UI.Rewards;
    using UnityEngine;
    using UnityEngine.UI;
    using CALVAREN.PlayerData;
    using CALVAREN.Items.Data;
    
    public class UICraftingRecipePanel : MonoBehaviour
    { 
        [SerializeField]
        private UICraftingRecipeInfoPanel m_recipeInfoPanel = null;
        [SerializeField]
        private UICraftingVariantsPanel _variantsPanel = null;
        [SerializeField]
        private RectTransform m_recipeInputContainer = null;
        [SerializeField]
        private RectTransform _variantInputContainer;
        [SerializeField]
        private RectTransform m_recipeLockedContainer = null;
        [SerializeField]
        private UICraftingRecipeInputList m_recipeInputList = null;
        [SerializeField]
        private UICraftingActionContainer m_craftingActionContainer = null;
        
        /// <summary>
        /// selectedRecipe drives every child. variantParentRecipe, variants and onButtonSelected go
        /// only to the variants panel, and unlocks goes only to the variants panel and the
        /// requirement check.
        /// </summary>
        public void Setup(CraftingRecipeDefinition selectedRecipe, Action<CraftingRecipeDefinition> onButtonSelected,
            CraftingRecipeDefinition variantParentRecipe, List<CraftingRecipeDefinition> variants, CraftingProgress craftingProgress,
            Inventory inputInventory, IGameTime gameTime, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader,
            UnlockingData unlocks)
        {
            SetupInfoPanel(selectedRecipe, inputInventory, itemAccessorLoader);
            SetupVariantsPanel(gameTime, selectedRecipe, onButtonSelected, variantParentRecipe, variants, craftingProgress, inputInventory, unlocks);
            SetupRequirements(selectedRecipe, craftingProgress, inputInventory, itemAccessorLoader, unlocks);
            // The action container is set up last, and its Setup refreshes its visibility
            // immediately.
            SetupCraftingActionContainer(selectedRecipe, craftingProgress, gameTime);
        }

        /// <summary>
        /// Only the action container's countdown is stopped; the other children keep their state.
        /// </summary>
        public void StopUpdating()
        {
            if (m_craftingActionContainer != null)
            {
                m_craftingActionContainer.StopUpdating();
            }
        }

        private void SetupInfoPanel(CraftingRecipeDefinition selectedRecipe, Inventory inputInventory, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
        {
            if (m_recipeInfoPanel != null)
            {
                m_recipeInfoPanel.Setup(selectedRecipe, inputInventory, itemAccessorLoader);
            }
        }

        private void SetupVariantsPanel(IGameTime gameTime, CraftingRecipeDefinition selectedRecipe,  Action<CraftingRecipeDefinition> onButtonSelected,
            CraftingRecipeDefinition variantParentRecipe, List<CraftingRecipeDefinition> variants, CraftingProgress craftingProgress,
            Inventory inputInventory, UnlockingData unlocks)
        {
            if (_variantsPanel != null)
            {
                _variantsPanel.Setup(gameTime, selectedRecipe, onButtonSelected, variantParentRecipe, variants, craftingProgress, inputInventory, unlocks);
            }
        }
        
        private void SetupRequirements(CraftingRecipeDefinition selectedRecipe, CraftingProgress craftingProgress,
            Inventory inputInventory, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader, UnlockingData unlocks)
        {
            // Only the UnlockingConditionUnmet state changes this view; every other state still
            // shows the inputs.
            var validationState = CraftStartValidator.CheckRecipeRequirements(selectedRecipe, craftingProgress, inputInventory, unlocks);
            
            // For example, a locked recipe hides the input container and shows the locked
            // container. An unlocked recipe that lacks items still shows its inputs, and each row
            // colours its own shortfall.
            bool recipeLocked = validationState == CraftStartValidationState.UnlockingConditionUnmet;
            if (m_recipeInputContainer != null)
            {
                m_recipeInputContainer.gameObject.SetActive(!recipeLocked);
            }
            
            if (m_recipeLockedContainer != null)
            {
                m_recipeLockedContainer.gameObject.SetActive(recipeLocked);
            }

            // A locked recipe skips rebuilding the input list. The rows from the previous Setup
            // stay in place, but their container is hidden.
            if (!recipeLocked)
            {
                SetupInputList(selectedRecipe, inputInventory, itemAccessorLoader);
            }
        }
        
        private void SetupInputList(CraftingRecipeDefinition selectedRecipe, Inventory inputInventory, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
        {
            // A null selectedRecipe leaves the list unchanged, while a null Inputs array still
            // clears the old rows.
            if (m_recipeInputList != null && selectedRecipe != null)
            {
                m_recipeInputList.Setup(selectedRecipe.Inputs, inputInventory, itemAccessorLoader);
            }
        }

        private void SetupCraftingActionContainer(CraftingRecipeDefinition selectedRecipe, CraftingProgress craftingProgress, IGameTime gameTime)
        {
            if (m_craftingActionContainer != null)
            {
                m_craftingActionContainer.Setup(selectedRecipe, craftingProgress, gameTime);
            }
        }
    }

}
