/*
 * An editor-made asset that names a time of day; timers subscribe to these through WorldState and
 * may expire when one fires.
 */
using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "TimedEvent", menuName = "Moonfrost/World/Timed Event")]
    [System.Serializable]
    public class TimedEvent : ScriptableObject
    {
        [field: SerializeField]
        public string Name { get; private set; }

        [field: SerializeField]
        [field: Tooltip("Time of day in the 24h numeric format: 700 for 7:00, 1830 for 6:30pm, 0 for midnight")]
        public int Time { get; private set; }
    }
}
