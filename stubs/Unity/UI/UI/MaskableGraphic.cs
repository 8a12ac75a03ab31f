// Stand-in for UnityEngine.UI.MaskableGraphic (Unity UI package).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool _maskable = true;

        public bool maskable
        {
            get => _maskable;
            // The setter only stores the flag; Unity also rebuilds the material.
            set => _maskable = value;
        }
    }
}
