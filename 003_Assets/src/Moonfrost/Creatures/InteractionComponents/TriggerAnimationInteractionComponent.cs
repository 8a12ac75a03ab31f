
/*
 * Fires the configured animation trigger on the owning creature at each interaction, then reports
 * success through the base class.
 */
using UnityEngine;

namespace Moonfrost.Creatures.InteractionComponents
{
    public class TriggerAnimationInteractionComponent : BaseInteractionComponent
    {
        [SerializeField] private string _animationTrigger;

        public override bool Interact(IItemUser user)
        {
            _owner.TriggerAnimation(_animationTrigger);

            return base.Interact(user);
        }
    }
}
