/*
 * Builds one flat mesh for a room by putting a unit square at every floor tile of the room. The
 * squares sit at tile centres given by MapTransforms and are gathered into a single new
 * GameObject.
 */
using System.Collections.Generic;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data.Rooms;
using UnityEngine;

namespace Moonfrost.CameraService
{
    public static class MeshGenUtility
    {
        /// <summary>A flat mesh over the room's floor tiles, on its own object, that shades the room.</summary>
        public static GameObject GenerateRoomShadeMesh(DataMapRoom room)
        {
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            foreach (var floor in room.Floor)
            {
                // The tile centre in world space; the quad's corners sit half a unit from it on x
                // and z, at the same height.
                Vector3 center = MapTransforms.FloorGridToWorld(floor);
                int first = vertices.Count;
                vertices.Add(center + new Vector3(-0.5f, 0f, -0.5f));
                vertices.Add(center + new Vector3(-0.5f, 0f, 0.5f));
                vertices.Add(center + new Vector3(0.5f, 0f, 0.5f));
                vertices.Add(center + new Vector3(0.5f, 0f, -0.5f));
                // Two triangles per tile, 0-1-2 and 0-2-3. Seen from above their winding is
                // clockwise, which Unity treats as front-facing, so the quad faces up.
                triangles.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
            }

            // The object is named after the room id and is left unparented; placing it is up to
            // the caller.
            var roomShade = new GameObject("RoomShade_" + room.Id);
            roomShade.AddComponent<MeshFilter>().mesh = new Mesh { vertices = vertices.ToArray(), triangles = triangles.ToArray() };
            roomShade.AddComponent<MeshRenderer>();
            return roomShade;
        }
    }
}
