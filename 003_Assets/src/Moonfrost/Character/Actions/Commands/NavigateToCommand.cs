/*
 * Defines a navigation-only command. It may navigate to its target, has no duration, queue limit,
 * icon or blocking, and reports false from Execute after running the base behaviour.
 */
namespace Moonfrost.Character.Actions.Commands
{
    public record NavigateToCommand : Command
    {
        public NavigateToCommand(ITarget target) : base(target)
        {
        }

        /// <summary>
        /// With a MaxDistance of 0, the controller's range check passes only at zero distance from
        /// Position.
        /// </summary>
        public override float MaxDistance => 0f;
        public override int MaxCommandQueueSize => 0;
        public override float Duration => 0f;
        public override bool IsShowActionIcon => false;
        public override bool IsContinuous => false;
        public override bool BlockMovement => false;
        public override bool BlockRotation => false;
        public override bool AllowNavigationToTarget => true;

        public override bool Execute(ICharacterCommandExecutor sender)
        {
            base.Execute(sender);
            return false;
        }
    }
}
