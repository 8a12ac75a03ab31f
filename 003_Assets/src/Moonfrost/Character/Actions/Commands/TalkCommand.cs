/*
 * Starts a conversation with a creature once the character is within 2 units. Rotation stays
 * blocked, and the command runs for as long as the creature reports it is in an interaction.
 */
using Moonfrost.Creatures;

namespace Moonfrost.Character.Actions.Commands
{
    // Talks to a creature once the character is next to it; runs while the creature is in the interaction.
    public record TalkCommand : Command
    {
        private readonly ICreature _creature;

        public TalkCommand(ICreature creature) : base(creature as ITarget)
        {
            _creature = creature;
        }

        public override float MaxDistance => 2f;
        public override int MaxCommandQueueSize => 1;
        /// <summary>
        /// Zero duration: how long the command lasts comes from IsCommandRunning, not a timer.
        /// </summary>
        public override float Duration => 0f;
        public override bool IsShowActionIcon => true;
        public override bool IsContinuous => false;
        public override bool BlockMovement => true;
        public override bool BlockRotation => true;
        public override bool AllowNavigationToTarget => true;

        public override bool Execute(ICharacterCommandExecutor sender)
        {
            // A creature that refuses returns false before any notification is sent.
            if (!_creature.CanInteract(sender))
            {
                return false;
            }
            base.Execute(sender);
            // No finished notification is sent here. The command counts as running while
            // IsCommandRunning returns true.
            _creature.Interact(sender);
            return true;
        }

        public override bool IsCommandRunning() => _creature.IsInInteraction();
    }
}
