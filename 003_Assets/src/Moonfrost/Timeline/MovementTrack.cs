/*
 * Timeline track that binds a HumanoidPuppet and holds MovementClip clips.
 */
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Moonfrost.Timeline
{
	[TrackBindingType(typeof(HumanoidPuppet))]
	[TrackClipType(typeof(MovementClip))]
	public class MovementTrack : TrackAsset
	{

	}
}
