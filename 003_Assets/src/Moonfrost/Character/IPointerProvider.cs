using UnityEngine;

namespace Moonfrost.Character
{
    // A way of pointing at the world (the mouse, or a point ahead of the character).
    public interface IPointerProvider
    {
        /// <summary>
        /// Only an active provider is asked for its target; the first active one wins.
        /// </summary>
        bool IsActive { get; }

        PointerTargetHolder TargetHolder { get; }

        Vector3? WorldPosition { get; }
    }
}
