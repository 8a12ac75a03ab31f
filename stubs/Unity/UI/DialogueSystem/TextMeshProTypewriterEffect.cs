// Stand-in for PixelCrushers.DialogueSystem.TextMeshProTypewriterEffect: reveals its text at charactersPerSecond, with begin/character/end events.
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// StartTyping takes only the text, with no start index, and always types from the first
    /// character. Each frame it adds charactersPerSecond times deltaTime characters; a speed of
    /// zero or less shows the whole text in the first frame.
    /// </summary>
    public class TextMeshProTypewriterEffect : MonoBehaviour
    {
        public float charactersPerSecond = 50f;
        public UnityEvent onBegin = new UnityEvent();
        public UnityEvent onCharacter = new UnityEvent();
        public UnityEvent onEnd = new UnityEvent();

        private string _fullText = string.Empty;
        private Coroutine _typing;

        public bool isPlaying { get; private set; }

        private TMP_Text Text => GetComponent<TMP_Text>();

        public void StartTyping(string text)
        {
            Halt();
            _fullText = text ?? string.Empty;
            Text.text = string.Empty;
            isPlaying = true;
            onBegin.Invoke();
            _typing = StartCoroutine(Type());
        }

        /// <summary>Shows the whole text at once and ends the effect.</summary>
        public void Stop()
        {
            if (!isPlaying)
            {
                return;
            }
            Halt();
            Text.text = _fullText;
            onEnd.Invoke();
        }

        /// <summary>Stops typing without the end event (the dialogue UI closed).</summary>
        public void Halt()
        {
            if (_typing != null)
            {
                StopCoroutine(_typing);
                _typing = null;
            }
            isPlaying = false;
        }

        private IEnumerator Type()
        {
            float shown = 0f;
            while ((int)shown < _fullText.Length)
            {
                int before = (int)shown;
                shown += charactersPerSecond > 0f ? charactersPerSecond * Time.deltaTime : _fullText.Length;
                Text.text = _fullText.Substring(0, Mathf.Min((int)shown, _fullText.Length));
                for (int i = before; i < Mathf.Min((int)shown, _fullText.Length); i++)
                {
                    onCharacter.Invoke();
                }
                yield return null;
            }
            _typing = null;
            Stop();
        }
    }
}
