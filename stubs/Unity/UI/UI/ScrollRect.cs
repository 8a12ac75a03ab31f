// Stand-in for UnityEngine.UI.ScrollRect (Unity UI package): keeps its normalized scroll position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform _content;
        [SerializeField] private float _verticalNormalizedPosition = 1f;
        [SerializeField] private float _horizontalNormalizedPosition;

        public RectTransform content
        {
            get => _content;
            set => _content = value;
        }

        /// <summary>
        /// Both positions are stored as given, unlike the real ScrollRect: setting one never moves
        /// content, and reading one never reflects content bounds.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get => _verticalNormalizedPosition;
            set => _verticalNormalizedPosition = value;
        }

        public float horizontalNormalizedPosition
        {
            get => _horizontalNormalizedPosition;
            set => _horizontalNormalizedPosition = value;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
