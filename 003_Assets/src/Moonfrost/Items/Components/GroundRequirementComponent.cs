/*
 * Adds no effect to the tile and only checks that the tile suits the use. IsUseValid rejects a
 * null space, an occupied tile when m_requiresEmptyTile is set, and any floor content when
 * m_requiresTerrain is set. Each rejection makes the blocking content blink so the player can see
 * what is in the way.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Components;
using CALVAREN.Items.Data;
using UnityEngine;
using Space = Moonfrost.WorldMap.Space;

namespace Moonfrost.Items.Components
{
    public class GroundRequirementComponent : GroundEffectComponent<EquippableItem, Space>
    {
        public override bool IsUseValid(IItemUser user, Space target)
        {
            if (target == null)
            {
                return false;
            }

            if (m_requiresEmptyTile)
            {
                IContainer result = target as IContainer;
                // The tile counts as free when Hacks.ClearContentIfRegrowthStage returns true;
                // otherwise the use is marked unsuccessful and the content blinks.
                if (result is not null && result.Content != null &&
                    !Hacks.ClearContentIfRegrowthStage(target))
                {
                    _owner.MarkUseAsSuccessful(false);
                    BlinkBlockingContent(result.Content).Forget();
                    return false;
                }
            }

            if (m_requiresTerrain)
            {
                var terrainContent = target.GetAllFloor();
                if (terrainContent != null)
                {
                    bool terrainContentFound = false;
                    // Every floor item blinks, not just the first, before the use is rejected.
                    foreach (var content in terrainContent)
                    {
                        terrainContentFound = true;
                        BlinkBlockingContent(content).Forget();
                    }
                    if (terrainContentFound)
                    {
                        return false;
                    }
                }
            }

            return base.IsUseValid(user, target);
        }

        /// <summary>
        /// Empty because the component has no effect, and CanBeUsedOn returns true, so only the
        /// inherited checks and IsUseValid gate use.
        /// </summary>
        protected override void ApplyOnTile(Space area)
        {
        }

        protected override bool CanBeUsedOn(Space area)
        {
            return true;
        }
        /// <summary>
        /// Toggles the third SetSelected argument on and off twice at 400 ms intervals, about 1.6 s
        /// in all, ending with it off.
        /// </summary>
        private async UniTaskVoid BlinkBlockingContent(ISelectableTarget content)
        {
            content.SetSelected(false, false, true);
            await UniTask.Delay(400, false);
            content.SetSelected(false, false, false);
            await UniTask.Delay(400, false);
            content.SetSelected(false, false, true);
            await UniTask.Delay(400, false);
            content.SetSelected(false, false, false);
            await UniTask.Delay(400, false);
        }
    }
}
