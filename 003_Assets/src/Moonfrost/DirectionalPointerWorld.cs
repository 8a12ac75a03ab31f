using UnityEngine;

namespace Moonfrost
{
    // The arrow on the ground that shows where the pointer aims from the character.
    public class DirectionalPointerWorld : MonoBehaviour
    {
        /// <summary>
        /// This sets the world rotation, which overrides any rotation inherited from parent
        /// transforms.
        /// </summary>
        public void SetRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }
    }
}
