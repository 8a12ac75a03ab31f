// Stand-in for PixelCrushers.DialogueSystem.ConversationView: only its default-subtitle-duration override hook.
using System;

namespace PixelCrushers.DialogueSystem
{
    public class ConversationView
    {
        public static Func<string, float> overrideGetDefaultSubtitleDuration;
    }
}
