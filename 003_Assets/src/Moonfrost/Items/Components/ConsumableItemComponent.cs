/*
 * Consumes one unit of the containing slot's stack per use and refuses use once the stack has
 * reached zero.
 */
namespace Moonfrost.Items.Components
{
    public class ConsumableItemComponent : ItemComponent<EquippableItem, ITarget>
    {
        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            return base.CanBeUsed(user, target) && _owner.ContainingSlot.Quantity > 0;
        }

        protected override void Use(IItemUser user, ITarget target)
        {
            _owner.ContainingSlot.Quantity--;
        }
    }
}
