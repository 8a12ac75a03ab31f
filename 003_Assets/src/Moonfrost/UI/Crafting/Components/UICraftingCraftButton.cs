/*
 * Starts a craft for one recipe and shows whether it can start. Init stores the services and the
 * start callback. Setup binds the crafter, site, recipe, input inventory and unlocks, and at once
 * refreshes the locked overlay. A press re-runs CraftStartValidator against the crafter's current
 * progress and shows a localized notification for missing input or a full inventory. Only when the
 * recipe is valid does it run a CraftStartProcessor asynchronously, log the result, report the
 * CraftResult and re-enable the button.
 */
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;
using CALVAREN.PlayerData;
using Moonfrost.Crafting.Data;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers;
using Moonfrost.Crafting.Workers.Processors;
using Moonfrost.Crafting.Workers.Progress;
using Moonfrost.Crafting.Workers.Validators;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using System;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Moonfrost.UI.Crafting.Components
{
	public class UICraftingCraftButton : MonoBehaviour
	{
		[SerializeField]
		private Button _craftButton;
		/// <summary>
		/// FormerlySerializedAs keeps the reference that existing scenes and prefabs saved under
		/// the name m_lockedOverlay.
		/// </summary>
		[FormerlySerializedAs("m_lockedOverlay")]
		[SerializeField]
		private RectTransform _lockedOverlay;
		/// <summary>
		/// Icon on the locked overlay, shown for every invalid state except insufficient input.
		/// </summary>
		[SerializeField]
		private RectTransform _lockedOverlaysLockIcon;
		/// <summary>
		/// Shown by OnButtonPressed when validation returns InsuficientInput.
		/// </summary>
		[SerializeField]
		private LocalizedString _insufficientResourcesString;
		/// <summary>
		/// Shown by OnButtonPressed when validation returns NoSpaceInInventory.
		/// </summary>
		[SerializeField]
		private LocalizedString _noSpaceInInventoryString;
		private ICraftingRecipeDataLoader _craftingRecipeFetcher;
		private ICraftingProgressChecker _craftingProgressChecker;
		private ICraftingProgressModifier _craftingProgressModifier;
		private IGameTime _gameTime;
		private System.Action<CraftResult> _onCraftStart;
		private string _crafterId;
		private string _craftingSiteId;
		private CraftingRecipeDefinition _recipeDefinition;
		private IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;
		private IInventoryProvider _inputInventory;
		private UnlockingData _unlocks;

		public void Init(ICraftingRecipeDataLoader craftingRecipeFetcher, ICraftingProgressChecker craftingProgressChecker, ICraftingProgressModifier craftingProgressModifier, IGameTime gameTime, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader, Action<CraftResult> onCraftStart)
		{
			_craftingRecipeFetcher = craftingRecipeFetcher;
			_craftingProgressChecker = craftingProgressChecker;
			_craftingProgressModifier = craftingProgressModifier;
			_itemAccessorLoader = itemAccessorLoader;
			_gameTime = gameTime;
			_onCraftStart = onCraftStart;
		}

		/// <summary>
		/// Besides binding the data, this refreshes the overlay. In the code shown, the overlay is
		/// recomputed only here, not when progress or inventory change later.
		/// </summary>
		public void Setup(string crafterId, string craftingSiteId, CraftingRecipeDefinition recipeDefinition, IInventoryProvider inventory, UnlockingData unlocks)
		{
			_crafterId = crafterId;
			_craftingSiteId = craftingSiteId;
			_recipeDefinition = recipeDefinition;
			_inputInventory = inventory;
			_unlocks = unlocks;

			SetButtonState();
		}

		private bool IsCraftValid()
		{
			CraftingProgress progress = _craftingProgressChecker.GetCrafterProgress(_crafterId, _craftingSiteId);
			return CraftStartValidator.CheckRecipeRequirements(_recipeDefinition, progress, _inputInventory, _unlocks) == CraftStartValidationState.Valid;
		}

		/// <summary>
		/// Fetches the crafter's progress at this site on every call, so the result reflects crafts
		/// started or claimed since Setup.
		/// </summary>
		private CraftStartValidationState GetValidationState()
		{
			CraftingProgress progress = _craftingProgressChecker.GetCrafterProgress(_crafterId, _craftingSiteId);
			var validationState = CraftStartValidator.CheckRecipeRequirements(_recipeDefinition, progress, _inputInventory, _unlocks);
			return validationState;
		}

		/// <summary>
		/// Does nothing when no overlay is assigned. Example: InsuficientInput shows the overlay
		/// without its lock icon. UnlockingConditionUnmet or NoSpaceInInventory show it with the
		/// icon, and Valid hides it.
		/// </summary>
		private void SetButtonState()
		{
			if(_lockedOverlay != null)
			{
				var validationState = GetValidationState();
				bool lockedOverlayActive = validationState != CraftStartValidationState.Valid;
				_lockedOverlay.gameObject.SetActive(lockedOverlayActive);
				if(validationState == CraftStartValidationState.InsuficientInput)
				{
					_lockedOverlaysLockIcon.gameObject.SetActive(false);
				}
				else
				{
					_lockedOverlaysLockIcon.gameObject.SetActive(true);
				}
			}
		}

		public void OnButtonPressed()
		{
			// Validation is repeated at press time because inventory or progress may have changed
			// since Setup drew the overlay. States other than the three handled here do nothing.
			var validationState = GetValidationState();
			if(validationState == CraftStartValidationState.InsuficientInput)
			{
				ServiceLocator.Active.Get<UIManager>().OpenGameplayNotification("CRAFTING_ERROR", _insufficientResourcesString.GetLocalizedString());
			}
			else if(validationState == CraftStartValidationState.NoSpaceInInventory)
			{
				ServiceLocator.Active.Get<UIManager>().OpenGameplayNotification("CRAFTING_ERROR", _noSpaceInInventoryString.GetLocalizedString());
			}
			else if(validationState == CraftStartValidationState.Valid)
			{
				// Blocking input until CraftStart finishes stops a second start from being issued
				// while the first is awaited.
				if(_craftButton != null)
				{
					_craftButton.interactable = false;
				}
				CraftStart().Forget();
			}
		}

		private async UniTaskVoid CraftStart()
		{
			// A new processor is built for each press, with the same inventory and unlocks that
			// the validation above used.
			CraftStartProcessor craftStartProcessor = new CraftStartProcessor(_crafterId, _craftingSiteId, _recipeDefinition.Id, _inputInventory, _unlocks, _gameTime, _itemAccessorLoader, _craftingRecipeFetcher, _craftingProgressChecker, _craftingProgressModifier);
			CraftResult result = await craftStartProcessor.TryProcess();

			string resultString = result.Message;

			if(result.Result == CraftResultEnum.Success)
			{
				UnityEngine.Debug.Log($"Craft Start: {result.Result} - {resultString}");
			}
			else
			{
				UnityEngine.Debug.LogError($"Craft Start: {result.Result} - {resultString}");
			}

			// The callback fires before the button is re-enabled, whether the craft succeeded or
			// failed.
			if(_onCraftStart != null)
			{
				_onCraftStart(result);
			}

			if(_craftButton != null)
			{
				_craftButton.interactable = true;
			}
		}
	}
}
