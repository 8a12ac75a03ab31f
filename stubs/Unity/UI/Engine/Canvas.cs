// Stand-in for UnityEngine.Canvas (UI module): keeps its sorting settings.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField] private int _sortingOrder;
        [SerializeField] private bool _overrideSorting;

        public int sortingOrder
        {
            get => _sortingOrder;
            set => _sortingOrder = value;
        }

        public bool overrideSorting
        {
            get => _overrideSorting;
            set => _overrideSorting = value;
        }
    }
}
