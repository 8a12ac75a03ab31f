// Stand-in for UnityEngine.UI.RawImage (Unity UI package): keeps its texture.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture _texture;

        public Texture texture
        {
            get => _texture;
            set => _texture = value;
        }
    }
}
