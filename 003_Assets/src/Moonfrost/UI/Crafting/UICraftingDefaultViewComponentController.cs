/*
 * Drives the widgets of the crafting screen from a payload that names a crafter, a crafting site
 * and a recipe list. RefreshData fetches the list's recipe definitions, optionally keeps only
 * those whose first output is a decoration of a given category, and sorts them into valid, invalid
 * and locked groups. It then separates variants from their parent recipes, picks an initial
 * selection, and pushes the state to every widget through RefreshComponents. Choosing a recipe in
 * the grid or the recipe panel marks it seen and redraws only the panel, the buttons and the
 * grid's new-icons. _recipeDefinitionsList holds parent recipes only, _recipeVariants maps a
 * parent id to its variants, and both are read by the grid and panel refreshes.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Moonfrost.Crafting.Data;
using Moonfrost.Crafting.Data.Containers;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers;
using Moonfrost.Crafting.Workers.Progress;
using Moonfrost.Crafting.Workers.Validators;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.UI.Screens.StartScreen;
using Moonfrost.UI.Crafting.Components;
using CALVAREN.Items.Data;
using Moonfrost.UI.Crafting.Components.Debug;

namespace Moonfrost.UI.Crafting
{
    public class UICraftingDefaultViewComponentController : MonoBehaviour, IFilterableCategoryContainer
    {
        [FormerlySerializedAs("m_craftingSiteName")] [SerializeField] private TextMeshProUGUI _craftingSiteName;
        [FormerlySerializedAs("m_craftingSiteIcon")] [SerializeField] private Image _craftingSiteIcon;
        [SerializeField] private LoadingIcon _loadingIcon;
        [FormerlySerializedAs("m_craftingRecipeGrid")] [SerializeField] private UICraftingRecipeGrid _craftingRecipeGrid;
        [SerializeField] private GameObject _categoryFilters;
        [FormerlySerializedAs("m_craftingRecipePanel")] [SerializeField] private UICraftingRecipePanel _craftingRecipePanel;
        [FormerlySerializedAs("m_craftingCraftButton")] [SerializeField] private UICraftingCraftButton _craftingCraftButton;
        [FormerlySerializedAs("m_craftingClaimButton")] [SerializeField] private UICraftingClaimButton _craftingClaimButton;
        [FormerlySerializedAs("m_craftingDebugSkipTimeButton")] [SerializeField] private UICraftingDebugSkipTimeButton _craftingDebugSkipTimeButton;
        [FormerlySerializedAs("m_craftingDebugCancelButton")] [SerializeField] private UICraftingDebugCancelButton _craftingDebugCancelButton;

        private ICraftingRecipeDataLoader _craftingRecipeFetcher;
        private ICraftingProgressChecker _craftingProgressChecker;
        private IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;
        private IGameTime _gameTime;
        private PlayerProfile _playerProfile;

        private CraftingDefaultViewPayload _payload;
        private CraftingRecipeDefinition _selectedRecipe;
        private CraftingRecipeDefinition[] _recipeDefinitionsList;
        /// <summary>
        /// Keyed by the VariantParent id; each list keeps the sorted order. SplitOffVariants
        /// replaces it on every RefreshData.
        /// </summary>
        private Dictionary<string, List<CraftingRecipeDefinition>> _recipeVariants = new Dictionary<string, List<CraftingRecipeDefinition>>();

        /// <summary>
        /// Only the checker is kept of the two progress services; the modifier is passed on to the
        /// buttons. The debug skip-time button gets no item accessor loader.
        /// </summary>
        public void Init(
            ICraftingRecipeDataLoader craftingRecipeFetcher,
            ICraftingProgressChecker craftingProgressChecker,
            ICraftingProgressModifier craftingProgressModifier,
            IGameTime gameTime,
            IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader,
            PlayerProfile playerProfile,
            System.Action<CraftResult> onCraftActionPerformed)
        {
            _craftingRecipeFetcher = craftingRecipeFetcher;
            _craftingProgressChecker = craftingProgressChecker;
            _itemAccessorLoader = itemAccessorLoader;
            _playerProfile = playerProfile;
            _gameTime = gameTime;

            _craftingRecipeGrid?.Init(
                OnRecipeChosen,
                gameTime,
                itemAccessorLoader);
            _craftingCraftButton?.Init(craftingRecipeFetcher, craftingProgressChecker, craftingProgressModifier, gameTime, itemAccessorLoader, onCraftActionPerformed);
            _craftingClaimButton?.Init(craftingRecipeFetcher, craftingProgressChecker, craftingProgressModifier, gameTime, itemAccessorLoader, onCraftActionPerformed);
            _craftingDebugCancelButton?.Init(craftingRecipeFetcher, craftingProgressChecker, craftingProgressModifier, gameTime, itemAccessorLoader, onCraftActionPerformed);
            _craftingDebugSkipTimeButton?.Init(craftingRecipeFetcher, craftingProgressChecker, craftingProgressModifier, gameTime, onCraftActionPerformed);
        }

        /// <summary>
        /// Clears the selection and starts the loading icon. RefreshComponents stops the icon at
        /// the end of a completed refresh. A null or empty categoryFilter keeps every recipe.
        /// </summary>
        public async UniTask RefreshData(CraftingDefaultViewPayload payload, string categoryFilter = null)
        {
            _payload = payload;
            _selectedRecipe = null;
            _loadingIcon.StartLoading();

            _recipeDefinitionsList = await FetchRecipesInList(_payload.RecipeList, categoryFilter);
            (_recipeDefinitionsList, _recipeVariants) = SplitOffVariants(_recipeDefinitionsList ?? new CraftingRecipeDefinition[0]);
            // The selection must be chosen before the redraw, because the panel and buttons only
            // set up when a recipe is selected.
            await SelectInitialRecipe();

            RefreshComponents();
        }

        /// <summary>
        /// Does nothing without a payload, so nothing redraws after CleanUp until RefreshData runs
        /// again. The loading icon is stopped last.
        /// </summary>
        public void RefreshComponents()
        {
            if (_payload != null)
            {
                RefreshCraftingSiteName();
                RefreshCraftingSiteIcon();
                RefreshRecipeGrid();
                RefreshRecipePanel();
                RefreshCraftButton();
                RefreshClaimButton();
                RefreshCategoryFilters();
                RefreshDebugCancelButton();
                RefreshDebugSkipTimeButton();
                DisableLoadingIcon();
            }
        }

        /// <summary>
        /// Clears the payload, the selection and the recipe list, and stops the recipe panel's
        /// updates.
        /// </summary>
        public void CleanUp()
        {
            _payload = null;
            _selectedRecipe = null;
            _recipeDefinitionsList = null;

            if (_craftingRecipePanel != null)
            {
                _craftingRecipePanel.StopUpdating();
            }
        }

        /// <summary>
        /// Picking a category reloads the whole list with that filter and resets the selection to
        /// the initial choice.
        /// </summary>
        void IFilterableCategoryContainer.SetDecorationsCategory(string category)
        {
            RefreshData(_payload, category).Forget();
        }

        /// <summary>
        /// The grid and the recipe panel both call this when a recipe is clicked.
        /// </summary>
        private void OnRecipeChosen(CraftingRecipeDefinition definition)
        {
            OnRecipeSeen(definition);
            SelectRecipe(definition);
        }

        private void OnRecipeSeen(CraftingRecipeDefinition definition)
        {
            // Records the recipe id as seen in the player's unlocking data; nothing happens when
            // there is no profile.
            _playerProfile?.UnlockingData.MarkRecipeSeen(definition.Id);
        }

        /// <summary>
        /// The grid is not rebuilt here; only its new-icons refresh, so the seen marker clears on
        /// the chosen recipe.
        /// </summary>
        private void SelectRecipe(CraftingRecipeDefinition craftingRecipe)
        {
            _selectedRecipe = craftingRecipe;

            RefreshRecipePanel();
            RefreshCraftButton();
            RefreshClaimButton();
            _craftingRecipeGrid.RefreshNewIcons();
        }

        private void RefreshCraftingSiteName()
        {
            if (_craftingSiteName != null)
            {
                _craftingSiteName.text = _payload.CraftingSiteName.GetLocalizedString();
            }
        }

        private void RefreshCraftingSiteIcon()
        {
            if (_craftingSiteIcon != null)
            {
                _craftingSiteIcon.sprite = _payload.CraftingSiteIcon;
            }
        }

        private void RefreshRecipeGrid()
        {
            if (_craftingRecipeGrid != null)
            {
                _craftingRecipeGrid.gameObject.SetActive(true);
                // Progress is read fresh on each refresh so the grid shows the current crafting
                // state.
                CraftingProgress crafterProgress = _craftingProgressChecker.GetCrafterProgress(_payload.CrafterId, _payload.CraftingSiteId);

                _craftingRecipeGrid.Refresh(
                    _recipeDefinitionsList,
                    _recipeVariants,
                    _selectedRecipe,
                    crafterProgress,
                    _playerProfile.AutoInventory,
                    _playerProfile.UnlockingData
                );
            }
        }

        private void RefreshCraftButton()
        {
            if (_craftingCraftButton != null && _selectedRecipe != null)
            {
                _craftingCraftButton.Setup(
                    _payload.CrafterId,
                    _payload.CraftingSiteId,
                    _selectedRecipe,
                    _playerProfile.AutoInventory,
                    _playerProfile.UnlockingData
                );
            }
        }

        private void RefreshClaimButton()
        {
            if (_craftingClaimButton != null && _selectedRecipe != null)
            {
                _craftingClaimButton.Setup(
                    _payload.CrafterId,
                    _payload.CraftingSiteId,
                    _selectedRecipe.Id,
                    _playerProfile.AutoInventory
                );
            }
        }

        private void RefreshCategoryFilters()
        {
            // Shows or hides the filter bar from the recipe list's EnableCategotyFilters flag.
            _categoryFilters.SetActive(_payload.RecipeList.EnableCategotyFilters);
        }

        /// <summary>
        /// The debug cancel button is hidden whenever a recipe is selected; otherwise it is left as
        /// it is.
        /// </summary>
        private void RefreshDebugCancelButton()
        {
            if (_craftingDebugCancelButton != null && _selectedRecipe != null)
            {
                _craftingDebugCancelButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The debug skip-time button is hidden whenever a recipe is selected; otherwise it is left
        /// as it is.
        /// </summary>
        private void RefreshDebugSkipTimeButton()
        {
            if (_craftingDebugSkipTimeButton != null && _selectedRecipe != null)
            {
                _craftingDebugSkipTimeButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The panel is visible only while a recipe is selected.
        /// </summary>
        private void RefreshRecipePanel()
        {
            if (_craftingRecipePanel != null)
            {
                _craftingRecipePanel.gameObject.SetActive(_selectedRecipe != null);

                if (_selectedRecipe == null)
                {
                    return;
                }

                // For a parent recipe, the variant list is looked up by the parent's own id and
                // stays null when it has no variants. For a variant, for example B with
                // VariantParent A, the list is _recipeVariants["A"] and the panel's parent recipe
                // is A.
                List<CraftingRecipeDefinition> variantList = null;

                CraftingRecipeDefinition parentRecipe = _selectedRecipe;
                if (string.IsNullOrEmpty(_selectedRecipe.VariantParent))
                {
                    _recipeVariants.TryGetValue(_selectedRecipe.Id, out variantList);
                }
                else
                {
                    _recipeVariants.TryGetValue(_selectedRecipe.VariantParent, out variantList);

                    // A linear search over the parent list. If A is missing, for example because a
                    // filter removed it, the selected variant itself is passed as the parent.
                    foreach (CraftingRecipeDefinition recipeDefinition in _recipeDefinitionsList)
                    {
                        if (recipeDefinition.Id == _selectedRecipe.VariantParent)
                        {
                            parentRecipe = recipeDefinition;
                            break;
                        }
                    }
                }

                CraftingProgress crafterProgress = _craftingProgressChecker.GetCrafterProgress(_payload.CrafterId, _payload.CraftingSiteId);
                _craftingRecipePanel.Setup(_selectedRecipe, OnRecipeChosen, parentRecipe, variantList, crafterProgress, _playerProfile.ToolInventory, _gameTime,
                    _itemAccessorLoader, _playerProfile.UnlockingData);
            }
        }

        private void DisableLoadingIcon()
        {
            _loadingIcon.StopLoading();
        }

        /// <summary>
        /// A recipe already in progress at this crafter and site takes priority. Its definition is
        /// fetched by id, so it need not be in the displayed list. Otherwise the first sorted
        /// parent is chosen, which is a valid one whenever any exist. With no progress and no
        /// recipes, the selection stays null.
        /// </summary>
        private async UniTask SelectInitialRecipe()
        {
            var crafterProgress = _craftingProgressChecker.GetCrafterProgress(_payload.CrafterId, _payload.CraftingSiteId);

            if (crafterProgress != null && !crafterProgress.IsEmpty())
            {
                // Only the first progress entry is used, even when several recipes are in
                // progress.
                var recipeId = crafterProgress.GetRecipeProgressArray()[0].RecipeId;
                _selectedRecipe = await _craftingRecipeFetcher.GetAsync(recipeId);
            }
            else if (_recipeDefinitionsList != null && _recipeDefinitionsList.Length > 0)
            {
                _selectedRecipe = _recipeDefinitionsList[0];
            }
        }

        /// <summary>
        /// Progress and the tool inventory are read before the awaited fetch, and they are the
        /// values used for sorting.
        /// </summary>
        private async UniTask<CraftingRecipeDefinition[]> FetchRecipesInList(CraftingRecipeList craftingRecipeList, string categoryFilter = null)
        {
            if (craftingRecipeList?.RecipeIdArray != null && _craftingRecipeFetcher != null)
            {
                var crafterProgress = _craftingProgressChecker.GetCrafterProgress(_payload.CrafterId, _payload.CraftingSiteId);

                var inventory = _playerProfile.ToolInventory;

                // Definitions are fetched in a single call for all ids in the list.
                var definitions = await _craftingRecipeFetcher.GetRangeAsync(craftingRecipeList.RecipeIdArray);

                List<CraftingRecipeDefinition> result = new List<CraftingRecipeDefinition>();
                foreach (var t in definitions)
                {
                    // With a filter set, a recipe is kept only when every link is present:
                    // outputs, a first output, its item accessor, a decoration and a category
                    // whose Name equals the filter. Any missing link excludes the recipe.
                    if (string.IsNullOrEmpty(categoryFilter) || 
                        (t.Outputs != null && 
                         t.Outputs.Length > 0 && 
                         t.Outputs[0].ItemAccessor != null && 
                         t.Outputs[0].ItemAccessor.Decoration != null &&
                         t.Outputs[0].ItemAccessor.Decoration.DecorationsCategory != null &&
                         t.Outputs[0].ItemAccessor.Decoration.DecorationsCategory.Name == categoryFilter))
                    {
                        result.Add(t);
                    }
                }
                // Sorting happens before the split, so parents and variants each keep the valid,
                // invalid, locked order.
                return SortRecipesInList(result.ToArray(), crafterProgress, inventory, _playerProfile.UnlockingData);
            }

            return null;
        }

        /// <summary>
        /// Partitions in input order. A recipe with no VariantParent goes to the parent array; any
        /// other recipe is appended to the list under its parent's id. This happens even when that
        /// parent is not in the input, so such a variant appears only in the dictionary.
        /// </summary>
        private (CraftingRecipeDefinition[], Dictionary<string, List<CraftingRecipeDefinition>>) SplitOffVariants(CraftingRecipeDefinition[] recipeDefinitions)
        {
            var parentList = new List<CraftingRecipeDefinition>();
            var variantDict = new Dictionary<string, List<CraftingRecipeDefinition>>();

            for (int i = 0; i < recipeDefinitions.Length; i++)
            {
                var cCurrent = recipeDefinitions[i];
                // Logs each recipe's id and parent while it is split.
                Debug.Log("CurrentID " + cCurrent.Id);
                Debug.Log("Variant? " + cCurrent.VariantParent);
                if (string.IsNullOrEmpty(cCurrent.VariantParent))
                {
                    parentList.Add(cCurrent);
                }
                else
                {
                    if (variantDict.ContainsKey(cCurrent.VariantParent))
                    {
                        variantDict[cCurrent.VariantParent].Add(cCurrent);
                    }
                    else
                    {
                        variantDict.Add(cCurrent.VariantParent, new List<CraftingRecipeDefinition> { cCurrent });
                    }
                }
            }

            return (parentList.ToArray(), variantDict);
        }

        /// <summary>
        /// A stable three-way partition: valid recipes first, then every recipe with any state
        /// other than Valid or UnlockingConditionUnmet, then locked recipes, each group in input
        /// order. For example, [A locked, B valid, C missing items] becomes [B, C, A].
        /// </summary>
        private CraftingRecipeDefinition[] SortRecipesInList(CraftingRecipeDefinition[] recipeDefinitions, CraftingProgress craftingProgress, CALVAREN.PlayerData.Inventory inventory, UnlockingData unlocks)
        {
            List<CraftingRecipeDefinition> validList = new List<CraftingRecipeDefinition>();
            List<CraftingRecipeDefinition> invalidList = new List<CraftingRecipeDefinition>();
            List<CraftingRecipeDefinition> lockedList = new List<CraftingRecipeDefinition>();

            foreach (CraftingRecipeDefinition definition in recipeDefinitions)
            {
                switch (CraftStartValidator.CheckRecipeSortingRequirements(definition, inventory, unlocks))
                {
                    case CraftStartValidationState.Valid:
                        validList.Add(definition);
                        break;
                    
                    case CraftStartValidationState.UnlockingConditionUnmet:
                        lockedList.Add(definition);
                        break;
                    
                    default:
                        invalidList.Add(definition);
                        break;
                }
            }

            // Every definition lands in exactly one group, so the input length is the exact
            // capacity.
            List<CraftingRecipeDefinition> definitionList = new List<CraftingRecipeDefinition>(capacity: recipeDefinitions.Length);

            definitionList.AddRange(validList);
            definitionList.AddRange(invalidList);
            definitionList.AddRange(lockedList);
            
            return definitionList.ToArray();
        }
    }
}
