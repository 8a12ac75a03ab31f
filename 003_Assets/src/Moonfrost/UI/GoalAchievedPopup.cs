/*
 * Fills a reward list for an achieved goal. Each unlocked recipe contributes its first output
 * item, each unlocked door contributes its item, and every resolved item gets a reward element
 * instantiated under the scroll root. Setup awaits each lookup in turn, so entries appear in
 * unlock order, with recipes before doors.
 */
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;
using Moonfrost.Crafting.Data;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData.Goals;
using UnityEngine;

namespace Moonfrost.UI
{
    public class GoalAchievedPopup : UIScreenView
    {
        [SerializeField]
        private RewardUIElement _rewardUIElementPrefab;
        [SerializeField]
        private RectTransform _rewardScrollViewRoot;

        public async UniTask Setup(PlayerGoal step, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
        {
            CraftingRecipeSODataLoader loader = new CraftingRecipeSODataLoader(itemAccessorLoader);
            foreach (string recipe in step.Rewards.Unlocks.Recipes)
            {
                var recipeDefinition = await loader.GetAsync(recipe);
                // A recipe with no outputs adds no entry.
                if (recipeDefinition.Outputs == null || recipeDefinition.Outputs.Length == 0)
                    continue;

                var component = recipeDefinition.Outputs[0];
                // The output is unfolded with the loader before its ItemAccessor is read.
                await component.Unfold(itemAccessorLoader);
                var itemAccessor = component.ItemAccessor;
                AddRewardItem(itemAccessor);
            }
            foreach (string door in step.Rewards.Unlocks.Doors)
            {
                var itemAccessor = await itemAccessorLoader.GetItemAccessor(door);
                AddRewardItem(itemAccessor);
            }
        }

        private void AddRewardItem(ClientItemAccessor itemAccessor)
        {
            // The copy is activated explicitly rather than relying on the prefab's active state.
            var rewardUI = Instantiate(_rewardUIElementPrefab, _rewardScrollViewRoot);
            rewardUI.gameObject.SetActive(true);
            rewardUI.SetReward(itemAccessor);
        }
    }
}
