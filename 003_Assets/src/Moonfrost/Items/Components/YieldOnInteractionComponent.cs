/*
 * Lets a plant be harvested by using it, once base conditions pass and the plant allows
 * harvesting.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.WorldMap;

namespace Moonfrost.Items.Components
{
    public class YieldOnInteractionComponent : ItemComponent<Plant, ITarget>
    {
        public override bool CanBeUsed(IItemUser user, ITarget target) => base.CanBeUsed(user, target)
                                                                          && _owner.IsHarvestingAllowed;

        protected override void Use(IItemUser user, ITarget target)
        {
            // Starts the harvest with a null argument and does not wait for it.
            _owner.Harvest(null).Forget();
        }
    }
}
