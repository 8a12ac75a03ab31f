// Stand-in for TMPro.TMP_InputField (TextMesh Pro): text with onValueChanged/onEndEdit/onSubmit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string _text = string.Empty;
        [SerializeField] private TMP_Text _textComponent;
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent _onEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent _onSubmit = new SubmitEvent();

        public OnChangeEvent onValueChanged
        {
            get => _onValueChanged ??= new OnChangeEvent();
            set => _onValueChanged = value;
        }

        public SubmitEvent onEndEdit
        {
            get => _onEndEdit ??= new SubmitEvent();
            set => _onEndEdit = value;
        }

        public SubmitEvent onSubmit
        {
            get => _onSubmit ??= new SubmitEvent();
            set => _onSubmit = value;
        }

        public TMP_Text textComponent
        {
            get => _textComponent;
            set => _textComponent = value;
        }

        public string text
        {
            get => _text;
            // Text is stored as given here, while TextMesh Pro also applies its character limit
            // and content validation when text is set.
            set
            {
                string newText = value ?? string.Empty;
                if (newText == _text)
                {
                    return;
                }
                _text = newText;
                if (_textComponent != null)
                {
                    _textComponent.text = newText;
                }
                onValueChanged.Invoke(newText);
            }
        }

        public void SetTextWithoutNotify(string input)
        {
            _text = input ?? string.Empty;
            if (_textComponent != null)
            {
                _textComponent.text = _text;
            }
        }

        /// <summary>What a user typing and pressing Enter does: set the text, then end the edit and submit.</summary>
        public void TypeAndSubmit(string input)
        {
            text = input;
            onEndEdit.Invoke(_text);
            onSubmit.Invoke(_text);
        }
    }
}
