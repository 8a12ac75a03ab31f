// Stand-in for PixelCrushers.DialogueSystem.DialogueManager: static access to the scene's controller.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class DialogueManager
    {
        private static DialogueSystemController s_instance;

        public static DialogueSystemController instance
        {
            get => s_instance != null ? s_instance : (s_instance = Object.FindObjectOfType<DialogueSystemController>());
            set => s_instance = value;
        }

        public static DialogueDatabase masterDatabase => instance?.masterDatabase;

        public static DialogueDatabase MasterDatabase => masterDatabase;

        public static DisplaySettings displaySettings => instance != null ? instance.displaySettings : new DisplaySettings();

        public static DisplaySettings DisplaySettings => displaySettings;

        public static ConversationState currentConversationState => instance?.currentConversationState;

        public static bool isConversationActive => instance != null && instance.isConversationActive;

        public static void StartConversation(string title)
        {
            instance?.StartConversation(title);
        }

        public static void StopConversation()
        {
            instance?.StopConversation();
        }
    }
}
