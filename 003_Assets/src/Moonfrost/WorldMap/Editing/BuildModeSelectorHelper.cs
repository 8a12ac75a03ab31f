/*
 * Finds the world point under the cursor for build-mode selectors, trying a layer raycast first
 * and falling back to a horizontal plane at the target floor height.
 */
using Moonfrost.CameraService;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing
{
    public static class BuildModeSelectorHelper
    {
        public static bool TryGetCursorWorldPos(CameraInputTargeting camera, MapEditorSelectorOptions selectorOptions, LayerMask selectorMask, out Vector3 worldPos, out Vector3 hitNormal, out RaycastHit hitInfo)
        {
            if (camera.FindByLayerUnderCursor(selectorMask, out hitInfo))
            {
                worldPos = hitInfo.point;
                hitNormal = hitInfo.normal;
                if (selectorOptions.TargetAnyY)
                {
                    //we dont really want to also check the floor for anytargetY so just return
                    return true;
                }

                //check if we found the floor layer or the ground
                if (worldPos.y > selectorOptions.TargetY * MapTransforms.SIZE_FLOOR_GRID_Y)
                {
                    // Hits at or below the target floor height are rejected here and fall through
                    // to the plane.
                    return true;
                }
            }

            if (!selectorOptions.TargetAnyY)
            {
                // A plane with an up normal and distance -h lies at y = h: TargetY 2 and
                // SIZE_FLOOR_GRID_Y 3 put it at y = 6, so a raycast hit at y = 4 was replaced by
                // this plane.
                Plane plane = new Plane(Vector3.up, -selectorOptions.TargetY * MapTransforms.SIZE_FLOOR_GRID_Y);
                if (camera.FindPlaneUnderCursor(plane, out worldPos))
                {
                    // hitInfo still holds what FindByLayerUnderCursor wrote, not this plane point.
                    hitNormal = Vector3.up;
                    return true;
                }
            }

            worldPos = Vector3.zero;
            hitNormal = Vector3.zero;
            return false;
        }
    }
}
