using Moonfrost.Items;
using UnityEngine;

namespace Moonfrost.Character
{
    // The targets a pointer points at this frame: the ground tile, the exact ground point, what to use the item on, what to interact with.
    public class PointerTargetHolder
    {
        public ITarget GroundTarget;
        public Vector3 PreciseGroundTarget;
        public ITarget UseTarget;
        public ITarget InteractionTarget;
        public CollisionFinder CollisionFinder;
        public Vector3 CharacterPosition;
        public bool shouldSelectUseTarget;

        /// <summary>
        /// The interaction target is toggled only when it is a different object from the use
        /// target, so no object is selected twice. The use target is toggled only when
        /// shouldSelectUseTarget is set.
        /// </summary>
        public void SetSelected(bool selected)
        {
            if (shouldSelectUseTarget && UseTarget is ISelectableTarget useTarget)
            {
                useTarget.SetSelected(selected, false, false);
            }
            if (InteractionTarget is ISelectableTarget interactionTarget && !ReferenceEquals(interactionTarget, UseTarget))
            {
                interactionTarget.SetSelected(selected, false, false);
            }
        }
    }
}
