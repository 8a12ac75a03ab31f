using System;
using UnityEngine;

namespace Moonfrost
{
    public static class LegacyTools
    {
        // 24h time pointer (700 = 7:00, 1830 = 18:30) to minutes since midnight.
        public static int TimePointerToMinutes(this int timePointer)
        {
            return timePointer / 100 * 60 + timePointer % 100;
        }

        public static TimeSpan GameSecondsToTimeSpan(float gameSeconds)
        {
            return TimeSpan.FromSeconds(gameSeconds);
        }

        public static float RealSecondsToGameHours(float realSeconds, float realtimeToGametime)
        {
            return realSeconds * realtimeToGametime / 3600f;
        }

        public static string GetPath(Transform transform)
        {
            string path = transform.name;
            for (Transform parent = transform.parent; parent != null; parent = parent.parent)
            {
                path = parent.name + "/" + path;
            }

            return path;
        }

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
