/*
 * Detects the character reaching this floor. When a linked trigger fires for a collider that has a
 * ColliderLink on the character layer, it calls its owning Building, which shows this floor and
 * hides every other floor it lists.
 */
using Moonfrost.Configurations;
using UnityEngine;

namespace Moonfrost
{
    public class BuildingFloor : BaseThing
    {
        [SerializeField]
        private Building _ownerBuilding;

        [SerializeField]
        private int _idxFloor; //index of the floor

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }

        //-----------------------------
        // protected Methods
        //-----------------------------
        public override void OnTriggerLinkEnter(ColliderLink linkTrigger_, Collider other)
        {
            base.OnTriggerLinkEnter(linkTrigger_, other);

            ColliderLink link = other.GetComponent<ColliderLink>();
            // Colliders without a ColliderLink, and links not on the character layer, end the
            // handler early.
            if (!link)
            {
                return;
            }

            if (link.gameObject.layer != PhysicsMaskLayers.layerCharacter)
            {
                return;
            }

            _ownerBuilding.OnCharEnter(this);
        }

        public override string ToString()
        {
            return "[BuildingFloor] FloorIdx: " + _idxFloor + " tsfm: " + transform.GetPath();
        }
    }
}
