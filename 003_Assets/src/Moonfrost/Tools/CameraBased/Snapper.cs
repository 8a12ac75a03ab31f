using UnityEngine;

namespace Moonfrost.Tools.CameraBased
{
    //the static class to snap any transform to grid
    public static class Snapper
    {
        /// <summary>
        /// Zero until SetupSnapper runs, and every snap divides by it.
        /// </summary>
        private static float _sizePixel; //the size of the pixel

        private static bool _snapInitialized = false; //did snapper intializate

        //static field for optimization
        private static Vector3 _tempVector3;
        /// <summary>
        /// Shared scratch value, so snapping must run on one thread at a time.
        /// </summary>
        private static Vector3Int _tempSnapVector;

        /// <summary>
        /// The size of the pixel
        /// </summary>
        public static float SizePixel => _sizePixel;

        /// <summary>
        /// Is snapper initializated
        /// </summary>
        public static bool SnapInitialized => _snapInitialized;

        /// <summary>
        /// Sets up the snapper
        /// </summary>
        /// <param name="sizePixel">The size of the pixel</param>
        public static void SetupSnapper(float sizePixel)
        {
            // Can be called again; the new size applies from the next snap.
            _sizePixel = sizePixel;

            _snapInitialized = true;
        }

        /// <summary>
        /// Snaps a position in the world to the grid
        /// </summary>
        /// <param name="posWorld">The position to snap</param>
        /// <returns></returns>
        public static Vector3 SnapToPixel(Vector3 posWorld)
        {
            // Rounds to the nearest grid step in iso space and converts back. With size 0.5, iso x
            // 1.3 gives 2.6, which rounds to 3, giving 1.5.
            RoundSnapVector(ToolsMath.WorldToIso(posWorld));
            return ToolsMath.IsoToWorld((Vector3)_tempSnapVector * SizePixel);
        }

        /// <summary>
        /// Snaps a position in the world to the grid
        /// </summary>
        /// <param name="posWorld">The position to snap</param>
        /// <param name="offsetIso">The offset in the isometric space</param>
        /// <returns></returns>
        public static Vector3 SnapToPixel(Vector3 posWorld, out Vector3 offsetIso)
        {
            Vector3 posIso = ToolsMath.WorldToIso(posWorld);

            RoundSnapVector(posIso);

            Vector3 snapPosIso = (Vector3)_tempSnapVector * SizePixel;
            Vector3 snapPosWorld = ToolsMath.IsoToWorld(snapPosIso);

            // What rounding removed, in iso units: 1.3 - 1.5 = -0.2.
            offsetIso = posIso - snapPosIso;

            return snapPosWorld;
        }

        /* Vector3.zero is {WIDTH / 2, HEIGHT / 2}
         * grid is looking away from camera, so we need to multiply by -1
         * normally it is vW/SizePixel, but grid is relative to camera and we havr offset
         * when we convert a grid to pixel we need to multiply contents by (-1)
         * after that we need to subtract a constant
         */

        /// <summary>
        /// Returns the vector for smooth subpixel movement. Converts isometric vector offset to screen
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static Vector3 SubPixelSmoothVector(Vector3 offset)
        {
            // Offset in pixels; z is dropped so only the screen plane counts.
            Vector3 relativeOffset = offset / SizePixel;
            relativeOffset.z = 0;

            Vector3 gridSpace = (Screen.height / SizePixel) * relativeOffset;

            return new Vector3(Screen.width / 2f, Screen.height / 2f, 0) - gridSpace;
        }

        //Rounds a vector and returns it
        private static void RoundSnapVector(Vector3 vec)
        {
            // Mathf.RoundToInt sends halves to the even integer, so 2.5 gives 2 and 3.5 gives 4.
            _tempSnapVector.x = Mathf.RoundToInt(vec.x / SizePixel);
            _tempSnapVector.y = Mathf.RoundToInt(vec.y / SizePixel);
            _tempSnapVector.z = Mathf.RoundToInt(vec.z / SizePixel);
        }
    }
}
