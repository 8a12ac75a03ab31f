using Moonfrost.WorldMap.Data.Rooms;
using UnityEngine;

namespace Moonfrost.CameraService
{
    // Builds the dark overlay object that shades a room while the camera looks into it.
    public static class MeshGenUtility
    {
        public static GameObject GenerateRoomShadeMesh(DataMapRoom room)
        {
            var shade = new GameObject("RoomShade_" + room.Id, typeof(MeshFilter), typeof(MeshRenderer));
            shade.GetComponent<MeshFilter>().mesh = new Mesh();
            return shade;
        }
    }
}
