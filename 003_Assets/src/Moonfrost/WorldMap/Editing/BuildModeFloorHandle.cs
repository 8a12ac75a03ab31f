/*
 * Marker component for a build-mode floor handle; it has no members.
 */
using CALVAREN.WorldMap.Grid.Coordinates;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeFloorHandle : MonoBehaviour
    {
    }
}
