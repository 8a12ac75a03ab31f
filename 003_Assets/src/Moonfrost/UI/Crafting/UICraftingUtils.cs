/*
 * Maps a recipe, and separately its variants, to the status a recipe button displays. Both methods
 * check crafting progress first. They report an existing craft as Claimable once
 * CraftClaimValidator finds it complete, and as InProgress before that. Only when no craft is in
 * progress do they ask CraftStartValidator whether a craft could start.
 */
using System.Collections.Generic;
using CALVAREN.PlayerData;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers.Validators;
using Moonfrost.PlayerData;
using Moonfrost.UI.Crafting.Components;

namespace Moonfrost.UI.Crafting
{
	public class UICraftingUtils
	{
		public static UICraftingRecipeButtonStatus GetButtonStatus(IGameTime gameTime, CraftingRecipeDefinition recipeDefinition, CraftingProgress craftingProgress, IInventoryProvider inputInventory, UnlockingData unlocks)
		{
			UICraftingRecipeButtonStatus status;

			// A null craftingProgress yields null progress here, so the recipe falls through to
			// the start checks.
			CraftingRecipeProgress recipeProgress = craftingProgress?.GetRecipeProgress(recipeDefinition.Id);
			if(recipeProgress != null)
			{
				if(CraftClaimValidator.CheckCraftComplete(recipeProgress, gameTime))
				{
					status = UICraftingRecipeButtonStatus.Claimable;
				}
				else
				{
					status = UICraftingRecipeButtonStatus.InProgress;
				}
			}
			else
			{
				// Only an unmet unlocking condition maps to Locked. Insufficient input, a full
				// inventory and any other failure all show as Unavailable.
				switch(CraftStartValidator.CheckRecipeRequirements(recipeDefinition, craftingProgress, inputInventory, unlocks))
				{
					case CraftStartValidationState.Valid:
						status = UICraftingRecipeButtonStatus.Ready;
						break;

					case CraftStartValidationState.UnlockingConditionUnmet:
						status = UICraftingRecipeButtonStatus.Locked;
						break;

					default:
						status = UICraftingRecipeButtonStatus.Unavailable;
						break;
				}
			}

			return status;
		}

		public static UICraftingRecipeButtonStatus CheckVariantsStatus(IGameTime gameTime, CraftingRecipeDefinition recipeDefinition, Dictionary<string, List<CraftingRecipeDefinition>> recipeVariants, CraftingProgress craftingProgress, IInventoryProvider inputInventory, UnlockingData unlocks)
		{
			// Unavailable also means "no variants", which the grid treats as having no effect on
			// the main recipe's status.
			if(recipeVariants == null || !recipeVariants.ContainsKey(recipeDefinition.Id))
			{
				return UICraftingRecipeButtonStatus.Unavailable;
			}

			List<CraftingRecipeDefinition> variants = recipeVariants[recipeDefinition.Id];

			// The first variant that has progress decides the result, so when two variants are
			// running the later one is never examined.
			foreach(CraftingRecipeDefinition recipeVariant in variants)
			{
				CraftingRecipeProgress recipeProgress = craftingProgress?.GetRecipeProgress(recipeVariant.Id);
				if(recipeProgress != null)
				{
					if(CraftClaimValidator.CheckCraftComplete(recipeProgress, gameTime))
					{
						return UICraftingRecipeButtonStatus.Claimable;
					}

					return UICraftingRecipeButtonStatus.InProgress;
				}
			}

			// Reached only when no variant is in progress. One startable variant is enough for
			// Ready, and this method never returns Locked.
			foreach(CraftingRecipeDefinition recipeVariant in variants)
			{
				CraftStartValidationState state = CraftStartValidator.CheckRecipeRequirements(recipeVariant, craftingProgress, inputInventory, unlocks);
				if(state == CraftStartValidationState.Valid)
				{
					return UICraftingRecipeButtonStatus.Ready;
				}
			}

			return UICraftingRecipeButtonStatus.Unavailable;
		}
	}
}
