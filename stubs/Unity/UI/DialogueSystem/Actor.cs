// Stand-in for PixelCrushers.DialogueSystem.Actor, with the portrait/SFX poses this game added to it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    [Serializable]
    public class Actor
    {
        public int id;
        public string Name;
        public bool IsPlayer;
        public Sprite portrait;
        public List<ActorPose> poses = new List<ActorPose>();

        /// <summary>The first pose, or one made from the actor's portrait.</summary>
        public ActorPose defaultPose => poses != null && poses.Count > 0 ? poses[0] : new ActorPose { portrait = portrait };

        public Sprite GetPortraitSprite(string pose)
        {
            return (FindPose(pose) ?? defaultPose).portrait ?? portrait;
        }

        /// <summary>The pose's sound config (the game's AudioSFXConfigBase asset), or null.</summary>
        public ScriptableObject GetSFXConfig(string pose)
        {
            return (FindPose(pose) ?? defaultPose).sfx;
        }

        private ActorPose FindPose(string pose)
        {
            return poses?.Find(p => p.name == pose);
        }
    }
}
