/*
 * Data asset describing one screen-shake effect: speed, duration, amplitude, direction, ramp-up
 * and ramp-down times and a priority. It is ordered by OrderIndex and identified by its _name.
 * HasPriorityOn decides which of two shakes wins. CopyFrom overwrites only the tuning values, so
 * the receiving asset keeps its own status, order index and id.
 */
using MFAttributes;
using Moonfrost.Data;
using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost.Graphics.Data
{
    [CreateAssetMenu(
        fileName = "InfoShake",
        menuName = "Moonfrost/Data/InfoShake",
        order = 8
    )]
    [StaticDataGroup("Shake", false)]
    public class InfoShake : ScriptableObject, IOrderable, ICopyable<InfoShake>, IIdentifiable<string>
    {
        [Tooltip("Status of this info element, only used for production report and to remember when things are broken / wip / etc.")]
        [TooltipIcon]
        public EnumElemStatus Status;

        /// <summary>
        /// Keeps data from assets saved when this field was named Type.
        /// </summary>
        [SerializeField]
        [Tooltip("Index for ordering definitions")]
        [TooltipIcon]
        [FormerlySerializedAs("Type")]
        private int _orderIndex;

        [SerializeField]
        [Tooltip("Name of this element, for auto renaming")]
        [TooltipIcon]
        private string _name;

        [Tooltip("How quickly the camera moves and changes directions")]
        [TooltipIcon]
        public float speed;

        [Tooltip("How long does the effect last, use -1 for infinite duration (until cameraShake is manually told to stop or is reset)")]
        [TooltipIcon]
        public float durationSecs;

        [Tooltip("How far the screen shakes in any direction (i.e. how far can the camera move from its initial position)")]
        [TooltipIcon]
        public Vector2 amplitude;

        [Tooltip("In [0..1] for each value. If we want the screen shake to only be in a specific direction (e.g. recoil from a gunshot)")]
        [TooltipIcon]
        public Vector2 direction = Vector2.one;

        [Tooltip("How many seconds it takes for the screenshake to go into full speed")]
        [TooltipIcon]
        public float accelerationSecs;

        [Tooltip("How many seconds it takes for the screenshake to end, reducing speed and amplitude over time")]
        [TooltipIcon]
        public float decelerationSecs;

        [Tooltip("What screen shake to use if multiple ones have been triggered")]
        [TooltipIcon]
        public int priority;

        public int OrderIndex => _orderIndex;

        /// <summary>
        /// The Id is the serialized _name, so changing that name changes the identifier.
        /// </summary>
        public string Id => _name;

        public void Shake()
        {
        }

        /// <summary>
        /// The other shake must be non-null. Higher priority wins outright, on equal priority the
        /// faster shake wins, and a full tie returns false, so an identical shake never has
        /// priority. Example: priorities 2 against 1 give true, and equal priorities of 1 with
        /// speeds 3 against 5 give false.
        /// </summary>
        public bool HasPriorityOn(InfoShake iShakeOther_)
        {
            if (priority > iShakeOther_.priority)
            {
                return true;
            }

            if (priority < iShakeOther_.priority)
            {
                return false;
            }

            return speed > iShakeOther_.speed;
        }

        /// <summary>
        /// Vector2 is a struct, so amplitude and direction become independent copies rather than
        /// shared references.
        /// </summary>
        public void CopyFrom(InfoShake infoOther_)
        {
            speed = infoOther_.speed;
            durationSecs = infoOther_.durationSecs;
            amplitude = infoOther_.amplitude;
            direction = infoOther_.direction;
            accelerationSecs = infoOther_.accelerationSecs;
            decelerationSecs = infoOther_.decelerationSecs;
            priority = infoOther_.priority;
        }

        /// <summary>
        /// Appends the tuning values after the base object text.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() +
                   " speed: " + speed +
                   " amp: " + amplitude +
                   " for " + durationSecs +
                   "dir: " + direction +
                   " acc: " + accelerationSecs +
                   " dec: " + decelerationSecs +
                   " prio: " + priority;
        }
    }
}
