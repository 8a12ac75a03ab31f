/*
 * Static helpers for clock-time and game-time conversion, platform checks, and Transform hierarchy
 * work. The time helpers are pure arithmetic. The hierarchy helpers walk parents upward or
 * children downward.
 */
using System;
using System.Text;
using UnityEngine;

namespace Moonfrost
{
    public static class LegacyTools
    {
        // A time pointer is a clock time written hhmm (e.g. 1830 = 18:30).
        public static int TimePointerToMinutes(this int timePointer)
        {
            // Integer division splits off the hours, e.g. 1830 / 100 = 18, 18 * 60 = 1080, plus
            // 1830 % 100 = 30, giving 1110 minutes.
            return timePointer / 100 * 60 + timePointer % 100;
        }

        public static TimeSpan GameSecondsToTimeSpan(float gameSeconds)
        {
            return TimeSpan.FromSeconds(gameSeconds);
        }

        public static float RealSecondsToGameHours(float realSeconds, float realtimeToGametime)
        {
            // Scales real seconds to game seconds, then divides by 3600; e.g. 60 real seconds at a
            // ratio of 60 gives 3600 game seconds, which is 1 game hour.
            return realSeconds * realtimeToGametime / 3600f;
        }

        public static bool IsCurrentPlatform(EnumPlatform platform)
        {
            switch (platform)
            {
                case EnumPlatform.Windows:
                    return Application.platform == RuntimePlatform.WindowsPlayer;
                case EnumPlatform.Linux:
                    return Application.platform == RuntimePlatform.LinuxPlayer;
                default:
                    // Platforms without a case count as current. In the Unity Editor, Windows and
                    // Linux both return false because Application.platform reports an editor value
                    // there, not a player value.
                    return true;
            }
        }

        public static string GetPath(this Transform transform)
        {
            var path = new StringBuilder(transform.name);
            for (Transform parent = transform.parent; parent != null; parent = parent.parent)
            {
                // Each ancestor is prepended, so a leaf under Root/Arm yields "Root/Arm/Leaf".
                path.Insert(0, parent.name + "/");
            }
            return path.ToString();
        }

        /// <summary>
        /// Recurses depth-first through every descendant Transform, inactive ones included.
        /// </summary>
        public static void SetLayerRecursively(GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                SetLayerRecursively(child.gameObject, layer);
            }
        }
    }
}
