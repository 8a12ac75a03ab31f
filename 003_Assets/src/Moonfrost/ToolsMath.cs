using UnityEngine;

namespace Moonfrost
{
    // Conversions between world space and the isometric camera's space, and stepped directions.
    public static class ToolsMath
    {
        // The game's isometric camera looks down 30 degrees, turned 45 degrees about the vertical.
        private static readonly Quaternion IsoRotation = Quaternion.Euler(30f, 45f, 0f);

        public static Vector3 WorldToIso(Vector3 world)
        {
            return Quaternion.Inverse(IsoRotation) * world;
        }

        public static Vector3 IsoToWorld(Vector3 iso)
        {
            return IsoRotation * iso;
        }

        public static Vector3 SnapDirXZ(Vector3 direction, float stepDegrees = 45f)
        {
            direction.y = 0f;
            // A direction that is vertical or near zero after flattening falls back to forward.
            if (direction.sqrMagnitude < 0.000001f)
            {
                return Vector3.forward;
            }
            // The angle is measured from +Z toward +X, which matches Unity's yaw. Example:
            // (1,0,0.2) gives 78.7°. Divided by 45 that is 1.75, which rounds to 2, so the result
            // is 90°.
            float angle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
            float snapped = Mathf.Round(angle / stepDegrees) * stepDegrees;
            return Quaternion.Euler(0f, snapped, 0f) * Vector3.forward;
        }
    }
}
