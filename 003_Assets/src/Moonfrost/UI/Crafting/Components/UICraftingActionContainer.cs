/*
 * Decides which crafting actions and status panels are visible for one recipe at a crafting site.
 * Setup stores the recipe, the site's CraftingProgress and the game clock. Refresh then derives a
 * set of show flags from these and applies each flag to its optional RectTransform or panel. When
 * a countdown is shown, the time-left panel calls back into Refresh as its timer ends, so the view
 * is re-evaluated without another Setup call. StopUpdating only halts that countdown.
 */
namespace Moonfrost.UI.Crafting.Components
{
    using System;
    using Moonfrost.Crafting.Data.Objects;
    using Moonfrost.Crafting.Data.Objects.Modifications;
    using Moonfrost.Crafting.Objects.Instances;
    using Moonfrost.Crafting.Workers.Instances;
    using Moonfrost.Crafting.Workers.Processors;
    using Moonfrost.Crafting.Workers.Validators;
    using Moonfrost.PlayerData;
    using Moonfrost.Rewards.Data;
    using Moonfrost.Services;
    using Moonfrost.UI.Rewards;
    using UnityEngine;
    using CALVAREN.PlayerData;
    using CALVAREN.Items.Data;
    using Object = System.Object;

    public class UICraftingActionContainer : MonoBehaviour
    {
        [SerializeField]
        private RectTransform m_craftButton = null;

        [SerializeField]
        private RectTransform m_claimButton = null;

        [SerializeField]
        private RectTransform m_debugCancelButton = null;

        [SerializeField]
        private RectTransform m_debugSkipTimeButton = null;

        [SerializeField]
        private RectTransform m_craftingSiteBusy = null;
        
        [SerializeField]
        private RectTransform m_craftingSiteBusyToClaimOther = null;

        [SerializeField]
        private UICraftingTimeLeftPanel m_timeLeftPanel = null;
        
        /// <summary>
        /// Refresh needs the recipe and the game time. While either of them is null, Refresh leaves
        /// every object as it was.
        /// </summary>
        private CraftingRecipeDefinition m_craftingRecipe;
        private CraftingProgress m_craftingProgress = null;
        private IGameTime m_gameTime = null;
        
        public void Setup(CraftingRecipeDefinition craftingRecipe, CraftingProgress craftingProgress, IGameTime gameTime)
        {
            m_craftingRecipe = craftingRecipe;
            m_craftingProgress = craftingProgress;
            m_gameTime = gameTime;
            
            Refresh();
        }

        public void StopUpdating()
        {
            if (m_timeLeftPanel != null)
            {
                m_timeLeftPanel.StopUpdating();
            }
        }

        private void Refresh()
        {
            if (m_craftingRecipe != null && m_gameTime != null)
            {
                // Null when this recipe has no progress, or when the site progress itself is null.
                // That null is what craftStarted tests.
                CraftingRecipeProgress currentRecipeProgress = m_craftingProgress?.GetRecipeProgress(m_craftingRecipe.Id);
                
                var unfinishedCraftProgresses = m_craftingProgress?.GetRecipeProgressArray();
                bool craftStarted = currentRecipeProgress != null;
                // True only when this recipe has not started but the site already holds some
                // progress. In that case only the two busy indicators can show, and every button
                // flag stays false.
                bool canStartCraft = !craftStarted && m_craftingProgress != null && !m_craftingProgress.IsEmpty();
                // When currentRecipeProgress is null, this result is only ever combined with
                // craftStarted, so it cannot change any flag for an unstarted recipe.
                bool canClaimCraft = CraftClaimValidator.CheckCraftComplete(currentRecipeProgress, m_gameTime);
                var craftingSiteBusyToClaimOther = false;
                // Scans the site's other recipes and stops at the first one whose craft is
                // complete. Finding one picks the busy-to-claim-other indicator instead of the
                // plain busy one.
                for (int i = 0; unfinishedCraftProgresses != null && i < unfinishedCraftProgresses.Length; i++)
                {
                    if (unfinishedCraftProgresses[i].RecipeId != m_craftingRecipe.Id)
                    {
                        craftingSiteBusyToClaimOther = CraftClaimValidator.CheckCraftComplete(unfinishedCraftProgresses[i], m_gameTime);
                        if(craftingSiteBusyToClaimOther)
                            break;
                    }
                }
                
                bool showCraftButton = false;
                bool showClaimButton = false;
                bool showDebugCancelButton = false;
                bool showDebugSkipTimeButton = false;
                bool showCraftingSiteBusy = canStartCraft && !craftingSiteBusyToClaimOther;
                bool showCraftingSiteBusyToClaimOther = canStartCraft && craftingSiteBusyToClaimOther;
                bool showTimeLeftPanel = false;
                // Three examples of how the flags come out. If this recipe has started and is
                // complete, the claim button shows and the time-left panel is hidden. If it has
                // started but is still running, the time-left panel shows and the claim button
                // does not. If it has not started and the site is empty, only the craft button
                // shows.
                if (!canStartCraft)
                {
                    showCraftButton = !craftStarted;

                    showClaimButton = craftStarted && canClaimCraft;

                    showDebugCancelButton = craftStarted;

                    showDebugSkipTimeButton = craftStarted;

                    showTimeLeftPanel = craftStarted && !canClaimCraft;
                }

                // Debug
                showDebugCancelButton = false;
                showDebugSkipTimeButton = false;
                    
                                
                // Both debug flags were reset to false just above, so the debug buttons are
                // deactivated whatever the branch computed.
                SetupCraftButton(showCraftButton);
                SetupClaimButton(showClaimButton);
                SetupDebugCancelButton(showDebugCancelButton);
                SetupDebugSkipTimeButton(showDebugSkipTimeButton);
                
                SetupCraftingSiteBusyToClaimOther(showCraftingSiteBusyToClaimOther);
                SetupCraftingSiteBusy(showCraftingSiteBusy);
                // The progress passed here is only used when the panel is shown, which requires
                // craftStarted, so it is non-null in that case.
                SetupTimeLeftPanel(showTimeLeftPanel, currentRecipeProgress, m_gameTime);
                
            }
        }
        
        private void SetupCraftButton(bool showCraftButton)
        {
            if (m_craftButton != null)
            {
                m_craftButton.gameObject.SetActive(showCraftButton);
            }
        }

        private void SetupClaimButton(bool showClaimButton)
        {
            if (m_claimButton != null)
            {
                m_claimButton.gameObject.SetActive(showClaimButton);
            }
        }
        
        private void SetupDebugSkipTimeButton(bool showDebugSkipTimeButton)
        {
            if (m_debugSkipTimeButton != null)
            {
                m_debugSkipTimeButton.gameObject.SetActive(showDebugSkipTimeButton);
            }
        }
        
        private void SetupDebugCancelButton(bool showDebugCancelButton)
        {
            if (m_debugCancelButton != null)
            {
                m_debugCancelButton.gameObject.SetActive(showDebugCancelButton);
            }
        }

        private void SetupTimeLeftPanel(bool showTimeLeftPanel, CraftingRecipeProgress progress, IGameTime gameTime)
        {
            if (m_timeLeftPanel != null)
            {
                m_timeLeftPanel.gameObject.SetActive(showTimeLeftPanel);

                if (showTimeLeftPanel)
                {
                    // The panel's Setup stops any earlier countdown before starting a new one, so
                    // repeated Refresh calls do not stack timers.
                    m_timeLeftPanel.Setup(progress, gameTime, OnTimerEnded);
                }
            }
        }

        private void SetupCraftingSiteBusy(bool showCraftingSiteBusy)
        {
            if (m_craftingSiteBusy != null)
            {
                m_craftingSiteBusy.gameObject.SetActive(showCraftingSiteBusy);
            }
        }
        
        private void SetupCraftingSiteBusyToClaimOther(bool showCraftingSiteBusyToClaimOther)
        {
            if (m_craftingSiteBusyToClaimOther != null)
            {
                m_craftingSiteBusyToClaimOther.gameObject.SetActive(showCraftingSiteBusyToClaimOther);
            }
        }

        private void OnTimerEnded()
        {
            // Recomputes every flag against the current game time, which can swap the time-left
            // panel for the claim button.
            Refresh();
        }
    }
}
