/*
 * Gives each listed Dialogue System type a same-named subclass in the Wrappers namespace. Every
 * subclass has an empty body, so all fields, methods and Unity callbacks come from the
 * PixelCrushers.DialogueSystem base class, and only the attributes placed here differ. Those
 * attributes decide how each type shows up in the Unity editor: an Add Component menu path, a
 * hidden menu entry, a help link, or a Create Asset menu entry. The types share no state and need
 * no call order beyond what their bases define.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.Wrappers
{

    //---- Components/ ----------------------------------------------

    [AddComponentMenu("")]
    public class LocalizedTextTable : PixelCrushers.DialogueSystem.LocalizedTextTable { }

    //---- CutsceneElementComponents/ -------------------------------

    [AddComponentMenu("")]
    public class AlertTrigger : PixelCrushers.DialogueSystem.AlertTrigger { }

    /// <summary>
    /// An empty AddComponentMenu path, used here and on the other hidden wrappers, keeps the type
    /// out of the Add Component menu. The component can still be added from code, and objects that
    /// already hold it keep working with the full base behaviour.
    /// </summary>
    [AddComponentMenu("")]
    public class BarkOnDialogueEvent : PixelCrushers.DialogueSystem.BarkOnDialogueEvent { }

    /// <summary>
    /// Like its neighbours, this adds no members, so changing behaviour means editing the base
    /// class rather than this wrapper.
    /// </summary>
    [AddComponentMenu("")]
    public class BarkTrigger : PixelCrushers.DialogueSystem.BarkTrigger { }

    [AddComponentMenu("")]
    public class ConversationTrigger : PixelCrushers.DialogueSystem.ConversationTrigger { }

    [AddComponentMenu("")]
    public class LuaOnDialogueEvent : PixelCrushers.DialogueSystem.LuaOnDialogueEvent { }

    [AddComponentMenu("")]
    public class LuaTrigger : PixelCrushers.DialogueSystem.LuaTrigger { }

    [AddComponentMenu("")]
    public class QuestTrigger : PixelCrushers.DialogueSystem.QuestTrigger { }

    [AddComponentMenu("")]
    public class SendMessageOnDialogueEvent : PixelCrushers.DialogueSystem.SendMessageOnDialogueEvent { }

    [AddComponentMenu("")]
    public class SequenceTrigger : PixelCrushers.DialogueSystem.SequenceTrigger { }

    [AddComponentMenu("")]
    public class SetActiveOnDialogueEvent : PixelCrushers.DialogueSystem.SetActiveOnDialogueEvent { }

    [AddComponentMenu("")]
    public class SetAnimationOnDialogueEvent : PixelCrushers.DialogueSystem.SetAnimationOnDialogueEvent { }

    [AddComponentMenu("")]
    public class SetAnimatorStateOnDialogueEvent : PixelCrushers.DialogueSystem.SetAnimatorStateOnDialogueEvent { }

    [AddComponentMenu("")]
    public class SetComponentEnabledOnDialogueEvent : PixelCrushers.DialogueSystem.SetComponentEnabledOnDialogueEvent { }

    [AddComponentMenu("")]
    public class SetEnabledOnDialogueEvent : PixelCrushers.DialogueSystem.SetEnabledOnDialogueEvent { }

    [AddComponentMenu("")]
    public class SetQuestStateOnDialogueEvent : PixelCrushers.DialogueSystem.SetQuestStateOnDialogueEvent { }

    [AddComponentMenu("")]
    public class ShowCursorOnConversation : PixelCrushers.DialogueSystem.ShowCursorOnConversation { }

    [AddComponentMenu("")]
    public class StartConversationOnDialogueEvent : PixelCrushers.DialogueSystem.StartConversationOnDialogueEvent { }

    [AddComponentMenu("")]
    public class StartSequenceOnDialogueEvent : PixelCrushers.DialogueSystem.StartSequenceOnDialogueEvent { }

    /// <summary>
    /// This is the last of the hidden cutscene-element wrappers. The ones that follow give explicit
    /// menu paths, so they appear in the Add Component menu.
    /// </summary>
    [AddComponentMenu("")]
    public class StopConversationIfTooFar : PixelCrushers.DialogueSystem.StopConversationIfTooFar { }

    //---- CutsceneElements/ ----------------------------------------

    [CreateAssetMenu(menuName = "Pixel Crushers/Dialogue System/Custom Lua Function Info")]
    public class CustomLuaFunctionInfo : PixelCrushers.DialogueSystem.CustomLuaFunctionInfo { }

    //---- Misc/ ----------------------------------------------------

    [UnityEngine.HelpURL("https://pixelcrushers.com/dialogue_system/manual2x/html/dialogue_system_controller.html")]
    [UnityEngine.AddComponentMenu("Pixel Crushers/Dialogue System/Misc/Dialogue System Controller")]
    public class DialogueSystemController : PixelCrushers.DialogueSystem.DialogueSystemController { }

    /// <summary>
    /// The menu path decides where the component sits in the Add Component menu, and HelpURL links
    /// the component to its help page in the editor.
    /// </summary>
    [UnityEngine.HelpURL("https://pixelcrushers.com/dialogue_system/manual2x/html/dialogue_system_events.html")]
    [UnityEngine.AddComponentMenu("Pixel Crushers/Dialogue System/Misc/Dialogue System Events")]
    public class DialogueSystemEvents : PixelCrushers.DialogueSystem.DialogueSystemEvents { }

    /// <summary>
    /// The base class supplies all of the extra-database behaviour. The wrapper only adds editor
    /// metadata.
    /// </summary>
    [UnityEngine.HelpURL("https://pixelcrushers.com/dialogue_system/manual2x/html/extra_databases.html")]
    [UnityEngine.AddComponentMenu("Pixel Crushers/Dialogue System/Misc/Extra Databases")]
    public class ExtraDatabases : PixelCrushers.DialogueSystem.ExtraDatabases { }

    //---- Simulation/ ----------------------------------------------

    [UnityEngine.AddComponentMenu("Pixel Crushers/Dialogue System/Actor/Actor Subtitle Color")]
    public class ActorSubtitleColor : PixelCrushers.DialogueSystem.ActorSubtitleColor { }

    /// <summary>
    /// The manager and member wrappers point to the same help page but appear as separate entries
    /// under the Actor submenu.
    /// </summary>
    [UnityEngine.HelpURL("http://www.pixelcrushers.com/dialogue_system/manual2x/html/bark_group_member.html")]
    [UnityEngine.AddComponentMenu("Pixel Crushers/Dialogue System/Actor/Bark Group Manager")]
    public class BarkGroupManager : PixelCrushers.DialogueSystem.BarkGroupManager { }

    /// <summary>
    /// Any member logic comes from the base class. Renaming this wrapper would break scene
    /// references that point to it by type.
    /// </summary>
    [UnityEngine.HelpURL("http://www.pixelcrushers.com/dialogue_system/manual2x/html/bark_group_member.html")]
    [UnityEngine.AddComponentMenu("Pixel Crushers/Dialogue System/Actor/Bark Group Member")]
    public class BarkGroupMember : PixelCrushers.DialogueSystem.BarkGroupMember { }

    [UnityEngine.HelpURL("http://www.pixelcrushers.com/dialogue_system/manual2x/html/default_camera_angle.html")]
    [UnityEngine.AddComponentMenu("Pixel Crushers/Dialogue System/Actor/Default Camera Angle")]
    public class DefaultCameraAngle : PixelCrushers.DialogueSystem.DefaultCameraAngle { }

    /// <summary>
    /// OverrideActorName, below, derives from this wrapper rather than from the base class
    /// directly. Name lookup inside this namespace finds the wrapper first, so it inherits this
    /// wrapper's behaviour while being hidden from the Add Component menu.
    /// </summary>
    [UnityEngine.HelpURL("http://www.pixelcrushers.com/dialogue_system/manual2x/html/dialogue_actor.html")]
    [UnityEngine.AddComponentMenu("Pixel Crushers/Dialogue System/Actor/Dialogue Actor")]
    public class DialogueActor : PixelCrushers.DialogueSystem.DialogueActor { }

    //---- Wrappers/UI/ ---------------------------------------------

    [UnityEngine.HelpURL("http://www.pixelcrushers.com/dialogue_system/manual2x/html/override_dialogue_u_i.html")]
    [UnityEngine.AddComponentMenu("Pixel Crushers/Dialogue System/UI/Override/Override Dialogue UI")]
    public class OverrideDialogueUI : PixelCrushers.DialogueSystem.OverrideDialogueUI { }

    /// <summary>
    /// This sits under the same Override submenu as OverrideDialogueUI, so the two are listed
    /// together.
    /// </summary>
    [UnityEngine.HelpURL("http://www.pixelcrushers.com/dialogue_system/manual2x/html/override_display_settings.html")]
    [UnityEngine.AddComponentMenu("Pixel Crushers/Dialogue System/UI/Override/Override Display Settings")]
    public class OverrideDisplaySettings : PixelCrushers.DialogueSystem.OverrideDisplaySettings { }

    //---- Root/ ----------------------------------------------------

    [AddComponentMenu("")]
    public class OverrideActorName : DialogueActor { }
    /// <summary>
    /// Unlike its neighbours, it declares no attribute of its own. As an empty subclass, it behaves
    /// exactly like the base database type.
    /// </summary>
    public class DialogueDatabase : PixelCrushers.DialogueSystem.DialogueDatabase { }

    /// <summary>
    /// It is hidden from the Add Component menu, but its scene-event behaviour comes entirely from
    /// the base class.
    /// </summary>
    [AddComponentMenu("")]
    public class DialogueSystemSceneEvents : PixelCrushers.DialogueSystem.DialogueSystemSceneEvents { }
}
