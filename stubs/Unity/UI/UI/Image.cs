// Stand-in for UnityEngine.UI.Image (Unity UI package): keeps its sprite and fill amount.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;
        [SerializeField] private bool _preserveAspect;

        public Sprite sprite
        {
            get => _sprite;
            // The setter only stores the sprite; Unity's Image also marks itself dirty for a
            // redraw.
            set => _sprite = value;
        }

        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }

        public bool preserveAspect
        {
            get => _preserveAspect;
            set => _preserveAspect = value;
        }
    }
}
