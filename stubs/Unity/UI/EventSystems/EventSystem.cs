// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI package): only the current instance.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public bool IsPointerOverGameObject() => false;

        private void OnEnable()
        {
            current = this;
        }
    }
}
