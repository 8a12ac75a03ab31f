// Stand-in for PixelCrushers.DialogueSystem.IDialogueUI: what the controller tells a dialogue UI.
namespace PixelCrushers.DialogueSystem
{
    public interface IDialogueUI
    {
        void Open();

        void Close();

        void ShowSubtitle(Subtitle subtitle);

        void ShowResponses(Subtitle subtitle, Response[] responses, float timeout);
    }
}
