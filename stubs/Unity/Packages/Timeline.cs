// Stand-in for UnityEngine.Timeline (Timeline package): track assets and the attributes that describe them.
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>
    /// Lacks Timeline's virtual CreateTrackMixer, so tracks here build no mixer playable.
    /// </summary>
    public abstract class TrackAsset : PlayableAsset
    {
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return Playable.Null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;

        public TrackClipTypeAttribute(Type clipClass)
        {
            inspectedType = clipClass;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;

        public TrackBindingTypeAttribute(Type type)
        {
            this.type = type;
        }
    }
}
