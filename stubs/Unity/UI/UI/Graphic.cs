// Stand-in for UnityEngine.UI.Graphic (Unity UI package): keeps its colour; draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private bool _raycastTarget = true;

        public virtual Color color
        {
            get => _color;
            set
            {
                _color = value;
                SetAllDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get => _raycastTarget;
            set => _raycastTarget = value;
        }

        public RectTransform rectTransform => transform as RectTransform ?? GetComponent<RectTransform>();

        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        public Canvas canvas => GetComponentInParent<Canvas>();

        public virtual void SetAllDirty()
        {
            UpdateGeometry();
        }

        /// <summary>
        /// Empty, so colour changes rebuild nothing, unlike the real Graphic, which queues a canvas
        /// rebuild.
        /// </summary>
        protected virtual void UpdateGeometry()
        {
        }
    }
}
