// Stand-in for the actor pose data this game added to the Dialogue System (portrait and sound per pose).
using System;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    [Serializable]
    public class ActorPose
    {
        public string name;
        public Sprite portrait;
        public ScriptableObject sfx;
    }
}
