using Moonfrost.Items;
using Moonfrost.WorldMap;

namespace Moonfrost.Character.Actions.Commands
{
    // Places the carried item into a map container (a tile) and takes one from its slot.
    public record PlaceCommand : ItemCommand
    {
        private bool _success;

        public PlaceCommand(IContainer container, EquippableItem item) : base(container, item)
        {
            Container = container;
        }

        public IContainer Container { get; }

        public override float MaxDistance => 2f;
        public override int MaxCommandQueueSize => 1;
        public override float Duration => 0.3f;
        public override bool IsShowActionIcon => false;
        public override bool IsContinuous => false;
        public override bool BlockMovement => true;
        public override bool BlockRotation => false;
        public override bool AllowNavigationToTarget => true;

        public override bool Execute(ICharacterCommandExecutor sender)
        {
            var item = (EquippableItem)Item;
            _success = item != null && item.CanBePlaced(Container);
            base.Execute(sender);
            if (_success)
            {
                item.Place(sender, Container);
            }
            sender.NotifyCommandFinished(this);
            return _success;
        }

        public override bool IsResultSuccessful() => _success;

        public virtual bool Equals(PlaceCommand other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();
    }
}
