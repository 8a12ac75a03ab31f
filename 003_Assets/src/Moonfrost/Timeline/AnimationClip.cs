/*
 * Timeline clip and behaviour for cinematic animation: CreatePlayable copies the clip's animation
 * type into a new behaviour, and every processed frame asks the bound HumanoidPuppet to play it.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Moonfrost.Timeline
{
    public class AnimationBehaviour : PlayableBehaviour
    {
        public HumanoidPuppet.EnumCinematicAnimationType animationType;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            // The null check after the type test also rejects a destroyed Unity object.
            if (playerData is HumanoidPuppet puppet && puppet != null)
            {
                puppet.PlayAnimation_Cinemativ(animationType);
            }
        }
    }

    public class AnimationClip : PlayableAsset
    {
        public HumanoidPuppet.EnumCinematicAnimationType animationType;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<AnimationBehaviour>.Create(graph);

            playable.GetBehaviour().animationType = animationType;

            return playable;
        }
    }
}
