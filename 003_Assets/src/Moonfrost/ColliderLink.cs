/*
 * Passes trigger-enter events from this object's collider to an owning BaseThing, handing over
 * itself so the owner can tell which link fired.
 */
using UnityEngine;

namespace Moonfrost
{
    public class ColliderLink : MonoBehaviour
    {
        [Header("Links")]
        public BaseThing thingOwner;

        private void OnTriggerEnter(Collider other)
        {
            if (thingOwner)
            {
                thingOwner.OnTriggerLinkEnter(this, other);
            }
        }
    }
}
