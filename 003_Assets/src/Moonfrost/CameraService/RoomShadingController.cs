/*
 * Keeps one generated shade GameObject per room. The object is created with MeshGenUtility on the
 * first ShadeRoom call and reactivated on later calls. UnshadeRoom deactivates it without
 * destroying it. Objects are destroyed on CleanUp, or when the MapRoomManager raises OnRoomDeleted
 * for their room.
 */
using Moonfrost.WorldMap.Data.Rooms;
using Moonfrost.WorldMap.Workers;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.CameraService
{
    public class RoomShadingController
    {
        private MapRoomManager _mapRoomManager;
        private Dictionary<DataMapRoom, GameObject> _roomShadingGos = new Dictionary<DataMapRoom, GameObject>();

        public void SetDependency(MapRoomManager mapRoomManager)
        {
            _mapRoomManager = mapRoomManager;
            if(_mapRoomManager != null)
            {
                // Unsubscribing first keeps repeated SetDependency calls with the same manager
                // from attaching the handler twice.
                _mapRoomManager.OnRoomDeleted -= OnRoomDeleted;
                _mapRoomManager.OnRoomDeleted += OnRoomDeleted;
            }
        }

        private void OnRoomDeleted(DataMapRoom room)
        {
            // Rooms that were never shaded have no object to destroy.
            if (_roomShadingGos.ContainsKey(room))
            {
                GameObject.Destroy(_roomShadingGos[room]);
                _roomShadingGos.Remove(room);
            }
        }

        public void ShadeRoom(DataMapRoom room)
        {
            if (_roomShadingGos.TryGetValue(room, out GameObject roomMeshGo))
            {
                roomMeshGo.SetActive(true);
                return;
            }
            // Only the first ShadeRoom call for a room generates a mesh object; later calls reuse
            // it.
            roomMeshGo = MeshGenUtility.GenerateRoomShadeMesh(room);
            _roomShadingGos.Add(room,  roomMeshGo);
        }
        
        public void UnshadeRoom(DataMapRoom room)
        {
            if (_roomShadingGos.TryGetValue(room, out GameObject roomMeshGo))
            {
                roomMeshGo.SetActive(false);
            }
        }
        
        public void CleanUp()
        {
            // Destroys every shade object, so later ShadeRoom calls regenerate the meshes.
            foreach (GameObject roomMeshGo in _roomShadingGos.Values)
            {
                GameObject.Destroy(roomMeshGo);
            }
            
            _roomShadingGos.Clear();
        }
    }
}
