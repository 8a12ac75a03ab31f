// Stand-in for UnityEngine.UI.Selectable (Unity UI package): interactable flag and pointer hover/press state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private bool _interactable = true;
        [SerializeField] private Graphic _targetGraphic;

        private bool _isPointerInside;
        private bool _isPointerDown;

        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        // Nothing is ever selected here: the stand-in has no selected object.
        protected SelectionState currentSelectionState =>
            !IsInteractable() ? SelectionState.Disabled
            : _isPointerDown ? SelectionState.Pressed
            : _isPointerInside ? SelectionState.Highlighted
            : SelectionState.Normal;

        public bool interactable
        {
            get => _interactable;
            // The setter only stores the flag; Unity also updates the visual state and clears the
            // selection if this object is selected.
            set => _interactable = value;
        }

        public Graphic targetGraphic
        {
            get => _targetGraphic;
            set => _targetGraphic = value;
        }

        public virtual bool IsInteractable()
        {
            if (!_interactable)
            {
                return false;
            }
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
                if (group != null && group.ignoreParentGroups)
                {
                    break;
                }
            }
            return true;
        }

        protected bool IsHighlighted()
        {
            return IsActive() && IsInteractable() && _isPointerInside && !_isPointerDown;
        }

        protected bool IsPressed()
        {
            return IsActive() && IsInteractable() && _isPointerDown;
        }

        /// <summary>
        /// The pointer handlers only flip the two flags; no colour, sprite or animation transition
        /// is applied to targetGraphic, as Unity would do.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Any mouse button counts as pressed here; Unity ignores every button but the left
            // one.
            _isPointerDown = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            _isPointerDown = false;
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            _isPointerInside = true;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            _isPointerInside = false;
        }
    }
}
