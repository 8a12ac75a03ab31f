/*
 * Holds the sprite renderer through which an action's item icon is drawn.
 */
using UnityEngine;

namespace Moonfrost
{
    public class ActionIcon : MonoBehaviour
    {
        public SpriteRenderer ItemIconRenderer;
    }
}
