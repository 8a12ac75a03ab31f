using Moonfrost.Items;

namespace Moonfrost.Character.Actions.Commands
{
    // Uses the targeted item itself (a door, a seat, a plant to harvest) once the character is next to it.
    public record InteractCommand : ItemCommand
    {
        private bool _success;

        public InteractCommand(PlayerEquipmentMediator equipmentMediator, ITarget target, BaseItem item) : base(target, item)
        {
        }

        public override float MaxDistance => 1.5f;
        public override int MaxCommandQueueSize => 1;
        public override float Duration => 0.5f;
        public override bool IsShowActionIcon => true;
        public override bool IsContinuous => false;
        public override bool BlockMovement => true;
        public override bool BlockRotation => false;
        public override bool AllowNavigationToTarget => true;

        public override bool Execute(ICharacterCommandExecutor sender)
        {
            // The checks short-circuit in this order. A null item skips the rest and leaves
            // _success false.
            _success = Item != null && Item.CanBeUsed(sender, Target) && Item.IsUseValid(sender, Target);
            // Execution is reported even when the checks fail, and before the prevention callback.
            base.Execute(sender);
            if (!_success)
            {
                Item?.OnUsePrevented();
                return false;
            }
            // The use steps run in this order. The finish is reported only after OnUseFinished.
            Item.PreUse(sender);
            Item.Use(sender, Target);
            Item.PostUse();
            Item.OnUseFinished(sender, Target);
            sender.NotifyCommandFinished(this);
            return true;
        }

        /// <summary>
        /// Result of the last Execute; false before the first call.
        /// </summary>
        public override bool IsResultSuccessful() => _success;

        // The same item on the same target is the same command, whatever its last result.
        public virtual bool Equals(InteractCommand other) => base.Equals(other);

        /// <summary>
        /// Kept in step with Equals, so the changing result never alters the hash of a queued
        /// command.
        /// </summary>
        public override int GetHashCode() => base.GetHashCode();
    }
}
