using Moonfrost.Items;

namespace Moonfrost.Character.Actions.Commands
{
    // Uses the held item on a target; built from the targeting data it takes the use target when it runs.
    public record UseCommand : ItemCommand
    {
        private readonly ITargetingDataReader _targetingData;
        private bool _success;

        public UseCommand(ITarget target, BaseItem item) : base(target, item)
        {
        }

        public UseCommand(ITargetingDataReader targetingData, BaseItem item) : base(targetingData.GetUseTarget(), item)
        {
            _targetingData = targetingData;
        }

        public ITarget UseTarget => _targetingData?.GetUseTarget() ?? Target;
        public override UnityEngine.Vector3 Position => UseTarget.Position;

        public override float MaxDistance => 1.5f;
        public override int MaxCommandQueueSize => 3;
        public override float Duration => Item.UsageDuration;
        public override bool IsShowActionIcon => true;
        public override bool IsContinuous => false;
        public override bool BlockMovement => true;
        public override bool BlockRotation => false;
        public override bool AllowNavigationToTarget => true;

        public override bool Execute(ICharacterCommandExecutor sender)
        {
            var target = UseTarget;
            _success = Item != null && Item.CanBeUsed(sender, target) && Item.IsUseValid(sender, target);
            base.Execute(sender);
            if (!_success)
            {
                Item?.OnUsePrevented();
                return false;
            }
            Item.PreUse(sender);
            Item.Use(sender, target);
            (Item as EquippableItem)?.OnUseStarted(sender, target);
            Item.PostUse();
            _success = Item.GetUseResult();
            Item.OnUseFinished(sender, target);
            sender.NotifyCommandFinished(this);
            return _success;
        }

        public override string GetAnimationCommand() => Item.GetPlayerAnimationKey();

        public override string GetContinuousAnimationKey() => Item.GetPlayerContinousKey();

        public override bool IsResultSuccessful() => _success;

        public virtual bool Equals(UseCommand other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();
    }
}
