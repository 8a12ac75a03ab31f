/*
 * Button that, when pressed, runs a debug processor skipping the remaining time of a crafting
 * recipe's progress. Init supplies the services the processor needs and the callback for results,
 * while Setup names the crafter, crafting site and recipe; both must have run before a press. Each
 * press disables the button, awaits the processor, logs the outcome and passes it to the callback,
 * then re-enables the button.
 */
using System;
using Moonfrost.Crafting.Data;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers;
using Moonfrost.Crafting.Workers.Processors.Debug;
using Cysharp.Threading.Tasks;
using Moonfrost.Crafting.Workers.Progress;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.Crafting.Components.Debug
{
    /// <summary>
    /// Debug button component that will instantly skip any progress that is
    /// made from a current/active crafting progress event attributed to this
    /// particular button.
    /// </summary>
    public class UICraftingDebugSkipTimeButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        
        // Processing Stage
        private ICraftingRecipeDataLoader m_craftingRecipeFecther;
        private ICraftingProgressChecker m_craftingProgressChecker;
        private ICraftingProgressModifier m_craftingProgressModifier;
        private IGameTime m_gameTime;
        /// <summary>
        /// Receives every result from a skip, failed ones included.
        /// </summary>
        private Action<CraftResult> m_onCraftSkip;
        
        // Construction Stage
        private string m_crafterId;
        private string m_craftingSiteId;
        private CraftingRecipeDefinition m_recipeDefinition;

        public void Init(ICraftingRecipeDataLoader craftingRecipeFecther, 
                        ICraftingProgressChecker craftingProgressChecker, 
                        ICraftingProgressModifier craftingProgressModifier, 
                        IGameTime gameTime, 
                        Action<CraftResult> onCraftSkip)
        {
            m_craftingRecipeFecther = craftingRecipeFecther;
            m_craftingProgressChecker = craftingProgressChecker;
            m_craftingProgressModifier = craftingProgressModifier;
            m_gameTime = gameTime;
            m_onCraftSkip = onCraftSkip;
        }

        public void Setup(string crafterId, string craftingSiteId, CraftingRecipeDefinition recipeDefinition)
        {
            m_crafterId = crafterId;
            m_craftingSiteId = craftingSiteId;
            m_recipeDefinition = recipeDefinition;
        }

        public void OnButtonPressed()
        {
            if (_button != null)
            {
                // Kept non-interactable until the skip completes, so a second press cannot start
                // an overlapping run; the null check lets the component work without a button
                // assigned.
                _button.interactable = false;
            }
            
            CraftSkip().Forget();
        }

        private async UniTaskVoid CraftSkip()
        {
            // A new processor is built on each press from the current Init and Setup values, so
            // calling Setup again retargets the next press.
            var processor = new CraftDebugSkipTimeProcessor(
                m_crafterId,
                m_craftingSiteId,
                m_recipeDefinition.Id,
                m_gameTime,
                m_craftingRecipeFecther,
                m_craftingProgressChecker,
                m_craftingProgressModifier
            );

            CraftResult data = await processor.TryProcess();

            var debugMessage = $"Craft Debug Skip Time: {data.Result} - {data.Message}";
            // Only a Success result logs as information; every other result value logs as an
            // error.
            if (data.Result == CraftResultEnum.Success)
            {
                UnityEngine.Debug.Log(debugMessage);
            }
            else
            {
                UnityEngine.Debug.LogError(debugMessage);
            }

            m_onCraftSkip?.Invoke(data);
            
            if (_button != null)
            {
                _button.interactable = true;
            }
        }
    }
}
