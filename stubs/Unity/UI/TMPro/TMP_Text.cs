// Stand-in for TMPro.TMP_Text (TextMesh Pro): keeps its text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string _text = string.Empty;

        public virtual string text
        {
            get => _text;
            // The setter only stores the string; TextMesh Pro also marks the text for a mesh and
            // layout rebuild.
            set => _text = value;
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }
}
