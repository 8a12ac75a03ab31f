/*
 * Procedure that fires a named animation trigger on the nearest parent creature and always
 * evaluates as true, even when no creature is found.
 */
using Moonfrost.Behaviour;
using Moonfrost.Creatures;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class TriggerAnimationProcedure : Procedure
    {
        [SerializeField] private string _animationTrigger;

        public override bool Evaluate(object target)
        {
            GetComponentInParent<Creature>()?.TriggerAnimation(_animationTrigger);
            return true;
        }
    }
}
