// Stand-in for PixelCrushers.DialogueSystem.DisplaySettings (subtitle settings only).
using System;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    [Serializable]
    public class DisplaySettings
    {
        [Serializable]
        public class SubtitleSettings
        {
            public float subtitleCharsPerSecond = 30f;
            public float minSubtitleSeconds = 2f;

            /// <summary>The typewriter sound config (the game's AudioSFXConfigBase asset), or null.</summary>
            public ScriptableObject typewriterSFX;
        }

        public SubtitleSettings subtitleSettings = new SubtitleSettings();

        public float GetSubtitleCharsPerSecond()
        {
            return subtitleSettings.subtitleCharsPerSecond;
        }
    }
}
