/*
 * Runs a debug cancel of a crafting recipe from a UI button. Init stores the shared crafting
 * services and a result callback once. Setup stores which crafter, site, recipe and inventory the
 * next press targets. OnButtonPressed locks the button and hands all of these values to a new
 * CraftDebugCancelProcessor. The outcome is logged and passed to the callback, and then the button
 * is unlocked.
 */
namespace Moonfrost.UI.Crafting.Components.Debug
{
    using System;
    using Moonfrost.Crafting.Data;
    using Moonfrost.Crafting.Data.Objects;
    using Moonfrost.Crafting.Workers.Processors.Debug;
    using Moonfrost.Crafting.Workers.Progress;
    using Moonfrost.Items.Data;
    using UnityEngine;
    using UnityEngine.UI;
    using Cysharp.Threading.Tasks;
    using CALVAREN.PlayerData;
    using CALVAREN.Items.Data;

    public class UICraftingDebugCancelButton : MonoBehaviour
    {
        [SerializeField]
        private Button _button = null;

        private ICraftingRecipeDataLoader _craftingRecipeFetcher;
        private ICraftingProgressChecker _craftingProgressChecker;
        private ICraftingProgressModifier _craftingProgressModifier;
        private IGameTime _gameTime;
        
        private Action<Moonfrost.Crafting.Workers.CraftResult> _onCraftCancel;
        
        
        private string _crafterId;
        private string _craftingSiteId;
        private CraftingRecipeDefinition _recipeDefinition;
        private IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;
        private IInventoryProvider _inputInventory;
        
        /// <summary>
        /// Must run before the first press, because CraftCancel passes these services straight to
        /// the processor. The stored callback receives every result, whether it succeeded or
        /// failed.
        /// </summary>
        public void Init(ICraftingRecipeDataLoader craftingRecipeFetcher, ICraftingProgressChecker craftingProgressChecker, 
            ICraftingProgressModifier craftingProgressModifier, IGameTime gameTime, 
            IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader, Action<Moonfrost.Crafting.Workers.CraftResult> onCraftCancel)
        {
            _craftingRecipeFetcher = craftingRecipeFetcher;
            _craftingProgressChecker = craftingProgressChecker;
            _craftingProgressModifier = craftingProgressModifier;
            _gameTime = gameTime;
            _itemAccessorLoader = itemAccessorLoader;
            _onCraftCancel = onCraftCancel;
        }
        
        /// <summary>
        /// Can be called again for each recipe shown, since only the values present at press time
        /// are used. recipeDefinition must not be null by the time the button is pressed, because
        /// its Id is read.
        /// </summary>
        public void Setup(string crafterId,string craftingSiteId, CraftingRecipeDefinition recipeDefinition, IInventoryProvider inventory)
        {
            _crafterId = crafterId;
            _craftingSiteId = craftingSiteId;
            _recipeDefinition = recipeDefinition;
            _inputInventory = inventory;
        }

        public void OnButtonPressed()
        {
            if (_button != null)
            {
                // Blocks repeat presses while the request is in flight. The button is made
                // interactable again at the end of CraftCancel.
                _button.interactable = false;
            }
            CraftCancel().Forget();
        }

        private async UniTaskVoid CraftCancel()
        {
            // A fresh processor is built on every press, so it always works with the values from
            // the latest Setup call.
            var processor = new CraftDebugCancelProcessor(_crafterId, _craftingSiteId, _recipeDefinition.Id, 
                _inputInventory, _gameTime, _itemAccessorLoader,
                _craftingRecipeFetcher, _craftingProgressChecker,
                _craftingProgressModifier);

            // If TryProcess throws, none of the following steps run, so the callback is skipped
            // and the button stays non-interactable.
            var craftResult = await processor.TryProcess();
            string craftCancelLogMessage = $"Craft Debug Cancel: {craftResult.Result} - {craftResult.Message}";
            if (craftResult.Result == Moonfrost.Crafting.Workers.CraftResultEnum.Success)
            {
                Debug.Log(craftCancelLogMessage);
            }
            else
            {
                Debug.LogError(craftCancelLogMessage);
            }

            if (_onCraftCancel != null)
            {
                _onCraftCancel.Invoke(craftResult);
            }
            
            if (_button != null)
            {
                _button.interactable = true;
            }
        }
    }
}
