/*
 * Lets an equipped item summon the target's active pet to the target's own transform; use is
 * refused when the target is null or has no active pet.
 */
using Moonfrost.Creatures;

namespace Moonfrost.Items.Components
{
    public class CallPetComponent : ItemComponent<EquippableItem, IPetOwner>
    {
        public override bool CanBeUsed(IItemUser user, IPetOwner target)
        {
            return base.CanBeUsed(user, target) && target?.ActivePet;
        }

        protected override void Use(IItemUser user, IPetOwner target)
        {
            target.ActivePet.Call(target.transform);
        }
    }
}
