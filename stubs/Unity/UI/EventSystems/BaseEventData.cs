// Stand-in for UnityEngine.EventSystems.BaseEventData (Unity UI package).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            _eventSystem = eventSystem;
        }

        public bool used { get; private set; }

        /// <summary>
        /// Just stored; Unity uses the EventSystem's selection.
        /// </summary>
        public GameObject selectedObject { get; set; }

        public void Use()
        {
            used = true;
        }
    }
}
