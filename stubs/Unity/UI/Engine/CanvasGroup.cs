// Stand-in for UnityEngine.CanvasGroup (UI module): alpha and interactable flags.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _interactable = true;
        [SerializeField] private bool _blocksRaycasts = true;
        [SerializeField] private bool _ignoreParentGroups;

        public float alpha
        {
            get => _alpha;
            set => _alpha = Mathf.Clamp01(value);
        }

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        public bool blocksRaycasts
        {
            get => _blocksRaycasts;
            set => _blocksRaycasts = value;
        }

        public bool ignoreParentGroups
        {
            get => _ignoreParentGroups;
            set => _ignoreParentGroups = value;
        }
    }
}
