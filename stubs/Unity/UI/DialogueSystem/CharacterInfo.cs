// Stand-in for PixelCrushers.DialogueSystem.CharacterInfo: who speaks or listens in a subtitle.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class CharacterInfo
    {
        public CharacterInfo(Actor actor, Transform transform)
        {
            id = actor?.id ?? -1;
            Name = actor?.Name ?? string.Empty;
            isPlayer = actor != null && actor.IsPlayer;
            this.transform = transform;
        }

        public int id { get; }

        public string Name { get; }

        public bool isPlayer { get; }

        public bool isNPC => !isPlayer;

        public Transform transform { get; }
    }
}
