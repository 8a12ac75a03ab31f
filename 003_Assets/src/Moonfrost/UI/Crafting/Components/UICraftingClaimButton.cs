/*
 * Claims a finished craft when the player presses the button. Init supplies the services and the
 * result callback, and Setup binds the crafter, site, recipe and inventory. A press disables the
 * button and runs a CraftClaimProcessor asynchronously. It then logs the outcome, passes the
 * CraftResult to the callback and re-enables the button.
 */
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;
using CALVAREN.PlayerData;
using Moonfrost.Crafting.Data;
using Moonfrost.Crafting.Workers;
using Moonfrost.Crafting.Workers.Processors;
using Moonfrost.Crafting.Workers.Progress;
using Moonfrost.Items.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.Crafting.Components
{
	public class UICraftingClaimButton : MonoBehaviour
	{
		[SerializeField] private Button _claimButton;
		private ICraftingRecipeDataLoader _craftingRecipeFecther;
		private ICraftingProgressChecker _craftingProgressChecker;
		private ICraftingProgressModifier _craftingProgressModifier;
		private IGameTime _gameTime;
		private Action<CraftResult> _onCraftClaim;
		private string _crafterId;
		private string _craftingSiteId;
		private string _recipeId;
		private IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;
		private IInventoryProvider _inventory;

		/// <summary>
		/// Must run before the first press, because CraftClaim passes these services straight into
		/// a new processor. The callback may be null, since it is checked before use.
		/// </summary>
		public void Init(ICraftingRecipeDataLoader craftingRecipeFetcher, ICraftingProgressChecker craftingProgressChecker, ICraftingProgressModifier craftingProgressModifier, IGameTime gameTime, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader, Action<CraftResult> onCraftClaim)
		{
			_craftingRecipeFecther = craftingRecipeFetcher;
			_craftingProgressChecker = craftingProgressChecker;
			_craftingProgressModifier = craftingProgressModifier;
			_gameTime = gameTime;
			_itemAccessorLoader = itemAccessorLoader;
			_onCraftClaim = onCraftClaim;
		}

		/// <summary>
		/// Can be called again to point the button at another recipe or inventory. Each press uses
		/// whatever values were set last.
		/// </summary>
		public void Setup(string crafterId, string craftingSiteId, string recipeId, IInventoryProvider inventory)
		{
			_crafterId = crafterId;
			_craftingSiteId = craftingSiteId;
			_recipeId = recipeId;
			_inventory = inventory;
		}

		public void OnButtonPressed()
		{
			if(_claimButton != null)
			{
				// Disabling the button until CraftClaim finishes stops repeated clicks from
				// starting a second claim while the first is still awaited.
				_claimButton.interactable = false;
			}

			// Forget starts the claim without awaiting it, so OnButtonPressed returns at once and
			// the rest runs after TryProcess completes.
			CraftClaim().Forget();
		}

		private async UniTask CraftClaim()
		{
			// A fresh processor is built for each press, so no claim state carries over between
			// presses.
			CraftClaimProcessor craftClaimProcessor = new CraftClaimProcessor(_crafterId, _craftingSiteId, _recipeId, _inventory, _gameTime, _itemAccessorLoader, _craftingRecipeFecther, _craftingProgressChecker, _craftingProgressModifier);
			CraftResult result = await craftClaimProcessor.TryProcess();

			string resultString = result.Message;

			if(result.Result == CraftResultEnum.Success)
			{
				UnityEngine.Debug.Log($"Craft Claim: {result.Result} - {resultString}");
			}
			else
			{
				UnityEngine.Debug.LogError($"Craft Claim: {result.Result} - {resultString}");
			}

			if(_onCraftClaim != null)
			{
				// The callback runs before the button is enabled again, so the listener gets the
				// result while input is still blocked.
				_onCraftClaim(result);
			}

			if(_claimButton != null)
			{
				_claimButton.interactable = true;
			}
		}
	}
}
