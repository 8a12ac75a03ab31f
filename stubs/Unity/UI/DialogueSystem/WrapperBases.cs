// Stand-in for the PixelCrushers.DialogueSystem components that the game's Wrappers subclass (no behaviour of their own here).
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Every class here is empty, so none of the Dialogue System behaviour of these triggers, event
    /// handlers and actor components runs.
    /// </summary>
    public class LocalizedTextTable : ScriptableObject { }
    public class AlertTrigger : MonoBehaviour { }
    public class BarkOnDialogueEvent : MonoBehaviour { }
    public class BarkTrigger : MonoBehaviour { }
    public class ConversationTrigger : MonoBehaviour { }
    public class LuaOnDialogueEvent : MonoBehaviour { }
    public class LuaTrigger : MonoBehaviour { }
    public class QuestTrigger : MonoBehaviour { }
    public class SendMessageOnDialogueEvent : MonoBehaviour { }
    public class SequenceTrigger : MonoBehaviour { }
    public class SetActiveOnDialogueEvent : MonoBehaviour { }
    public class SetAnimationOnDialogueEvent : MonoBehaviour { }
    public class SetAnimatorStateOnDialogueEvent : MonoBehaviour { }
    public class SetComponentEnabledOnDialogueEvent : MonoBehaviour { }
    public class SetEnabledOnDialogueEvent : MonoBehaviour { }
    public class SetQuestStateOnDialogueEvent : MonoBehaviour { }
    public class ShowCursorOnConversation : MonoBehaviour { }
    public class StartConversationOnDialogueEvent : MonoBehaviour { }
    public class StartSequenceOnDialogueEvent : MonoBehaviour { }
    public class StopConversationIfTooFar : MonoBehaviour { }
    public class CustomLuaFunctionInfo : ScriptableObject { }
    public class DialogueSystemEvents : MonoBehaviour { }
    public class ExtraDatabases : MonoBehaviour { }
    public class ActorSubtitleColor : MonoBehaviour { }
    public class BarkGroupManager : MonoBehaviour { }
    public class BarkGroupMember : MonoBehaviour { }
    public class DefaultCameraAngle : MonoBehaviour { }
    public class DialogueActor : MonoBehaviour { }
    public class OverrideDialogueUI : MonoBehaviour { }
    public class OverrideDisplaySettings : MonoBehaviour { }
    public class DialogueSystemSceneEvents : MonoBehaviour { }
}
