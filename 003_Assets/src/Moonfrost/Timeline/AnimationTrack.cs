/*
 * Timeline track that binds a HumanoidPuppet and holds AnimationClip clips.
 */
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Moonfrost.Timeline
{
	[TrackBindingType(typeof(HumanoidPuppet))]
	[TrackClipType(typeof(AnimationClip))]
	public class AnimationTrack : TrackAsset
	{

	}
}
