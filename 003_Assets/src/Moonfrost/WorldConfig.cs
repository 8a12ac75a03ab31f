/*
 * An editor asset holding world-wide settings: time settings used when offline, the default
 * occluder alpha, and interaction distances and durations grouped into serializable structs.
 */
using Moonfrost;
using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "WorldConfig", menuName = "Moonfrost/World/World Config")]
    public class WorldConfig : ScriptableObject
    {
        [field: Header("Time")]
        [field: Tooltip("Only taken if offline, otherwise the server value overrules this")]
        [field: SerializeField]
        public TimeConfig Time { get; private set; }

        [Header("Globals")]
        [TooltipIcon]
        [Tooltip("Default alpha value used when setting a thing to Occluder")]
        public float defaultOccluderAlpha;

        [field: Header("Interaction")]
        [field: SerializeField]
        public InteractionConfig InteractionSettings { get; set; }

        [System.Serializable]
        public struct InteractionConfig
        {
            [TooltipIcon]
            [Tooltip("Maximum distance to the target for a character to perform an action")]
            public float UsageDistance;
            [TooltipIcon]
            [Tooltip("Maximum distance for picking up")]
            public float PickupDistance;
            [TooltipIcon]
            [Tooltip("Maximum distance for placing items")]
            public float PlacementDistance;
            [Tooltip("TODO")]
            public float GeneralDistance;

            [Tooltip("TODO")]
            public float PickupDuration;
            [Tooltip("TODO")]
            public float PlacementDuration;
        }

        [System.Serializable]
        public struct TimeConfig
        {
            public int RealTimeMinutesInGameDay;
            public int MaxSimulationDays;
        }
    }
}
