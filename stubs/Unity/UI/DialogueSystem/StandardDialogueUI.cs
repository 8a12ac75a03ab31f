// Stand-in for PixelCrushers.DialogueSystem.StandardDialogueUI: puts the line, its speaker and the replies on its own texts and buttons.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Keeps the line and the replies on screen as properties and turns the continue button and the
    /// reply buttons on and off itself. A typewriter, when one is set, writes the line instead of
    /// subtitleText.
    /// </summary>
    public class StandardDialogueUI : MonoBehaviour, IDialogueUI
    {
        // The subtitle panel's and the menu panel's parts, kept here on the UI itself.
        public TMP_Text portraitName;
        public TMP_Text subtitleText;
        public TextMeshProTypewriterEffect typewriterEffect;
        public Button continueButton;
        public Button[] buttons = new Button[0];

        public bool IsOpen { get; private set; }

        public float TypewriterCharsPerSecond { get; private set; } = 30f;

        /// <summary>The line on screen, or null.</summary>
        public Subtitle CurrentSubtitle { get; private set; }

        /// <summary>The replies on screen, or null.</summary>
        public Response[] CurrentResponses { get; private set; }

        /// <summary>
        /// Awake has an empty body here.
        /// </summary>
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
            if (typewriterEffect != null)
            {
                typewriterEffect.Halt();
            }
            ShowButtons(null);
            SetActive(continueButton, false);
        }

        public virtual void ShowSubtitle(Subtitle subtitle)
        {
            CurrentSubtitle = subtitle;
            CurrentResponses = null;
            ShowButtons(null);
            SetActive(continueButton, true);
            if (portraitName != null)
            {
                portraitName.text = subtitle.speakerInfo.Name;
            }
            if (typewriterEffect != null)
            {
                typewriterEffect.StartTyping(subtitle.text);
            }
            else if (subtitleText != null)
            {
                subtitleText.text = subtitle.text;
            }
        }

        /// <summary>
        /// The timeout argument is ignored, so replies never time out.
        /// </summary>
        public virtual void ShowResponses(Subtitle subtitle, Response[] responses, float timeout)
        {
            CurrentResponses = responses;
            SetActive(continueButton, false);
            ShowButtons(responses);
        }

        public void SetTypewriterSpeed(float charactersPerSecond)
        {
            TypewriterCharsPerSecond = charactersPerSecond;
            if (typewriterEffect != null)
            {
                typewriterEffect.charactersPerSecond = charactersPerSecond;
            }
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

        private void ShowButtons(Response[] responses)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                Button button = buttons[i];
                bool shown = responses != null && i < responses.Length;
                SetActive(button, shown);
                if (button == null || !shown)
                {
                    continue;
                }
                Response response = responses[i];
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => OnClick(response));
                TMP_Text label = button.GetComponentInChildren<TMP_Text>(true);
                if (label != null)
                {
                    label.text = response.text;
                }
            }
        }

        private static void SetActive(Component component, bool active)
        {
            if (component != null)
            {
                component.gameObject.SetActive(active);
            }
        }
    }
}
