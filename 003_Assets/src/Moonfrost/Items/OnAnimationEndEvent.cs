/*
 * Relays a call to Trigger, such as from an animation event, into a UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Moonfrost.Items
{
    public class OnAnimationEndEvent : MonoBehaviour
    {
        public UnityEvent Event;

        public void Trigger()
        {
            Event.Invoke();
        }
    }
}
