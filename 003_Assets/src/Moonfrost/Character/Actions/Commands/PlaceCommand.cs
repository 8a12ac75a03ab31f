/*
 * Places the carried equippable item's stack into a map container once the character is within 2
 * units.
 */
using Moonfrost.Items;
using Moonfrost.WorldMap;

namespace Moonfrost.Character.Actions.Commands
{
    // Places one of the carried item's stack into a free spot of the map.
    public record PlaceCommand : ItemCommand
    {
        /// <summary>
        /// Kept as IContainer because the base stores the container only as an ITarget.
        /// </summary>
        private readonly IContainer _container;

        public PlaceCommand(IContainer container, EquippableItem item) : base(container, item)
        {
            _container = container;
        }

        public override float MaxDistance => 2f;
        public override int MaxCommandQueueSize => 1;
        public override float Duration => 0.3f;
        public override bool IsShowActionIcon => true;
        public override bool IsContinuous => false;
        public override bool BlockMovement => true;
        public override bool BlockRotation => false;
        public override bool AllowNavigationToTarget => true;

        public override bool Execute(ICharacterCommandExecutor sender)
        {
            // The constructor accepts only an EquippableItem, so this cast holds.
            var item = (EquippableItem)Item;
            // A refused placement returns false before any notification is sent.
            if (!item.CanBePlaced(_container))
            {
                return false;
            }
            // The order is: report execution, place the item, report finished.
            base.Execute(sender);
            item.Place(sender, _container);
            sender.NotifyCommandFinished(this);
            return true;
        }
    }
}
