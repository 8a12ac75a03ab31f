using Moonfrost.Configurations;
using UnityEngine;

namespace Moonfrost
{
    /// <summary>
    /// Hides every floor except the one the character is on, and shows them all again once the
    /// character passes through the exit link.
    /// </summary>
    public class Building : BaseThing
    {
        //-----------------------------
        // serialize Fields
        //-----------------------------
        [SerializeField]
        private BuildingFloor[] _allFloors; // all the floors that may be hidden

        [SerializeField]
        private ColliderLink _linkExit; // used in case you want to exit the building

        //-----------------------------
        // public Methods
        //-----------------------------
        public void OnCharEnter(BuildingFloor floorEntered_)
        {
            // hide all floors excluding the one we entered
            foreach (BuildingFloor floorCur in _allFloors)
            {
                if (floorCur == floorEntered_)
                {
                    floorCur.SetVisible(true);
                }
                else
                {
                    floorCur.SetVisible(false);
                }
            }

            // Entering another floor while already inside just re-runs the hiding for that floor;
            // the flag stays true.
            _isCharInside = true;
        }

        private void OnCharExits()
        {
            // Restores floors only once per entry, so an exit without a prior enter changes
            // nothing.
            if (!_isCharInside)
            {
                return;
            }

            // show all the floors
            foreach (BuildingFloor floorCur in _allFloors)
            {
                floorCur.SetVisible(true);
            }

            _isCharInside = false;
        }

        //-----------------------------
        // protected Methods
        //-----------------------------
        public override void OnTriggerLinkEnter(ColliderLink linkTrigger_, Collider other)
        {
            // Base handling runs for every link, before the inside and exit-link checks.
            base.OnTriggerLinkEnter(linkTrigger_, other);
            // Passing the exit link from outside is ignored; only an inside character can leave.
            if (!_isCharInside)
            {
                return;
            }

            // ignore if the link is not the exit link
            if (linkTrigger_ != _linkExit)
            {
                return;
            }

            // for now assume only the character is in the building
            OnCharExits();
        }

        private bool _isCharInside;
    }
}
