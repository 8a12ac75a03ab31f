/*
 * Uses an item on a target, or on itself when there is no target. Its distance, duration,
 * continuity and animation keys come from the item. Execute checks validity, records the outcome
 * on the item and then runs the use steps in order.
 */
using Moonfrost.Items;
using UnityEngine;

namespace Moonfrost.Character.Actions.Commands
{
    // Uses an item on a target: the item's components act in turn (pre-use, use, post-use, finished).
    public record UseCommand : ItemCommand
    {
        /// <summary>
        /// Used when the item reports a negative usage distance.
        /// </summary>
        private const float DEFAULT_DISTANCE = 1.5f;

        public UseCommand(ITarget target, BaseItem item) : base(target, item)
        {
        }

        // The target is what is under the pointer when the command is made; the queue walks to it and uses the item on it.
        public UseCommand(ITargetingDataReader targetingDataReader, BaseItem item) : base(targetingDataReader.GetUseTarget(), item)
        {
        }

        /// <summary>
        /// Without a target, the item's own position is used and AllowNavigationToTarget turns
        /// false, so the character does not walk anywhere.
        /// </summary>
        public override Vector3 Position => Target != null ? Target.Position : Item.transform.position;
        /// <summary>
        /// A negative distance means use the default: -1 gives 1.5, and 0 stays 0.
        /// </summary>
        public override float MaxDistance => Item.MaxCommandUsageDistance >= 0f ? Item.MaxCommandUsageDistance : DEFAULT_DISTANCE;
        public override int MaxCommandQueueSize => 1;
        public override float Duration => Item.UsageDuration;
        public override bool IsShowActionIcon => true;
        /// <summary>
        /// The command is continuous exactly when the item has a non-empty continuous animation
        /// key.
        /// </summary>
        public override bool IsContinuous => !string.IsNullOrEmpty(Item.GetPlayerContinousKey());
        public override bool BlockMovement => true;
        public override bool BlockRotation => true;
        public override bool AllowNavigationToTarget => Target != null;

        public override bool Execute(ICharacterCommandExecutor sender)
        {
            ITarget target = Target;
            // Validity is computed once and stored on the item through MarkUseAsSuccessful, and
            // IsResultSuccessful later reads it back through GetUseResult. Unlike PlaceCommand,
            // the executed notification is sent even for an invalid use.
            bool valid = Item.IsUseValid(sender, target);
            Item.MarkUseAsSuccessful(valid);
            base.Execute(sender);
            if (!valid)
            {
                Item.OnUsePrevented();
                return false;
            }
            Item.PreUse(sender);
            Item.Use(sender, target);
            Item.PostUse();
            Item.OnUseFinished(sender, target);
            sender.NotifyCommandFinished(this);
            return true;
        }

        /// <summary>
        /// A null animation key becomes an empty string, meaning no animation.
        /// </summary>
        public override string GetAnimationCommand() => Item.GetPlayerAnimationKey() ?? string.Empty;

        public override string GetContinuousAnimationKey() => Item.GetPlayerContinousKey();

        public override bool IsResultSuccessful() => Item.GetUseResult();
    }
}
