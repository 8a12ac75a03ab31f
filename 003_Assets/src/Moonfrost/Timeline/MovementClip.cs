/*
 * Timeline clip and behaviour that move a bound HumanoidPuppet between two positions:
 * CreatePlayable copies the clip's start and end into a new behaviour, and each frame passes the
 * clip's progress to the puppet.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Moonfrost.Timeline
{
    public class MovementBehaviour : PlayableBehaviour
    {
        public Vector3 startPos;
        public Vector3 endPos;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (playerData is HumanoidPuppet puppet && puppet != null)
            {
                float time = (float)playable.GetTime() / (float)playable.GetDuration();
                // Progress is local time over clip duration, clamped to 0..1; 1.5 s into a 3 s
                // clip gives 0.5.
                time = Mathf.Clamp01(time);
                puppet.MoveToTarget_Cinematic(startPos, endPos, time);
            }
        }
    }

    public class MovementClip : PlayableAsset
    {
        public Vector3 startPos;
        public Vector3 endPos;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<MovementBehaviour>.Create(graph);
            var behaviour = playable.GetBehaviour();
            behaviour.startPos = startPos;
            behaviour.endPos = endPos;
            return playable;
        }
    }
}
