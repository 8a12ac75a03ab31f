/*
 * Adds door behaviour to a static item. Open and closed state goes to the DoorComponent cached in
 * Initialise. Optional wall-cut data is kept behind a flag, and an optional collider supplies the
 * door bounds. The saved model combines the guid, the base model and the open state.
 */
using Moonfrost.Items.Data;
using CALVAREN.Serialisation;
using Moonfrost.Items.Components;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.Items
{
    [RequireComponent(typeof(DoorComponent))]
    public class DoorItem : StaticItem, IModelSerializable<DoorData>
    {
        [SerializeField] private Collider _doorBoundsCollider;

        private DoorComponent _doorComponent;
        private bool _hasCutWallData;
        private DataWallCut _doorCutWallData;
        public bool HasCutWallData => _hasCutWallData;
        public DataWallCut DoorCutWallData => _doorCutWallData;

        /// <summary>
        /// Returns false with a default zero-size Bounds when no collider is assigned in the
        /// inspector; otherwise returns the collider's world-space bounds.
        /// </summary>
        public bool TryGetDoorBounds(out Bounds result)
        {
            if (_doorBoundsCollider == null)
            {
                result = new Bounds();
                return false;
            }

            result = _doorBoundsCollider.bounds;
            return true;
        }

        public void ClearDoorWallCutData()
        {
            // Only drops the flag: DoorCutWallData keeps returning the last value set, so
            // HasCutWallData is what tells whether that value is current.
            _hasCutWallData = false;
        }

        public void SetDoorWallCutData(DataWallCut doorWallCut)
        {
            _doorCutWallData = doorWallCut;
            _hasCutWallData = true;
        }

        public override void Initialise(ClientItemAccessor definition, DestroyItem destroyAction = null, string guid = null)
        {
            base.Initialise(definition, destroyAction, guid);
            // Cached here, so GetSerializableModel and SetIsOpen depend on Initialise having run
            // first.
            _doorComponent = GetComponent<DoorComponent>();
        }

        public DoorData GetSerializableModel()
        {
            return new DoorData(_guid, base.GetSerializableModel(), _doorComponent.IsOpen);
        }

        public void SetIsOpen(bool doorIsOpen)
        {
            _doorComponent.SetIsOpen(doorIsOpen);
        }
    }
}
