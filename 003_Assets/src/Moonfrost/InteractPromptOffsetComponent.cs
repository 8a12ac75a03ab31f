/*
 * Holds a per-object pixel offset for the interaction prompt, set in the inspector and exposed
 * read-only.
 */
using UnityEngine;

namespace Moonfrost
{
    public class InteractPromptOffsetComponent : MonoBehaviour
    {
        public Vector2 InteractPromptPixelsOffset => _interactPromptPixelsOffset;

        [SerializeField] private Vector2 _interactPromptPixelsOffset = Vector2.zero;
    }
}
