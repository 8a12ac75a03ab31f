using UnityEngine;

namespace Moonfrost.Creatures
{
    /// <summary>A target that has an active pet it can call to itself.</summary>
    public interface IPetOwner : ITarget
    {
        Pet ActivePet { get; }

        /// <summary>
        /// The lowercase name matches Component.transform, so any MonoBehaviour meets this member
        /// without extra code.
        /// </summary>
        Transform transform { get; }
    }
}
