// Stand-in for UnityEngine.EventSystems.PointerEventData (Unity UI package).
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public InputButton button { get; set; }

        public int clickCount { get; set; } = 1;

        public GameObject pointerEnter { get; set; }

        public GameObject pointerPress { get; set; }
    }
}
