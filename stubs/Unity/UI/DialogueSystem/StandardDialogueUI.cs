// Stand-in for PixelCrushers.DialogueSystem.StandardDialogueUI: remembers what it was told to show (draws nothing).
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class StandardDialogueUI : MonoBehaviour, IDialogueUI
    {
        public bool IsOpen { get; private set; }

        public float TypewriterCharsPerSecond { get; private set; } = 30f;

        /// <summary>The line on screen, or null.</summary>
        public Subtitle CurrentSubtitle { get; private set; }

        /// <summary>The replies on screen, or null.</summary>
        public Response[] CurrentResponses { get; private set; }

        public virtual void Awake()
        {
        }

        public virtual void Open()
        {
            IsOpen = true;
        }

        public virtual void Close()
        {
            IsOpen = false;
            CurrentSubtitle = null;
            CurrentResponses = null;
        }

        public virtual void ShowSubtitle(Subtitle subtitle)
        {
            CurrentSubtitle = subtitle;
            CurrentResponses = null;
        }

        public virtual void ShowResponses(Subtitle subtitle, Response[] responses, float timeout)
        {
            CurrentResponses = responses;
        }

        public void SetTypewriterSpeed(float charactersPerSecond)
        {
            TypewriterCharsPerSecond = charactersPerSecond;
        }

        /// <summary>The continue button: go on past the current line.</summary>
        public virtual void OnContinue()
        {
            DialogueManager.instance?.ContinueConversation();
        }

        /// <summary>A reply button: choose that reply.</summary>
        public virtual void OnClick(Response response)
        {
            DialogueManager.instance?.SelectResponse(response);
        }
    }
}
