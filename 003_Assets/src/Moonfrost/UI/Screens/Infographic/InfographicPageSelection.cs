/*
 * Two-state page marker: SetSelected shows the selected object and hides the unselected one, or
 * the reverse, so one of the pair is visible.
 */
using UnityEngine;

namespace Moonfrost.UI.Screens.Infographic
{
    public class InfographicPageSelection : MonoBehaviour
    {
        [SerializeField]
        private GameObject _selectedObject;
        [SerializeField]
        private GameObject _unselectedObject;

        public void SetSelected(bool selected)
        {
            _selectedObject.gameObject.SetActive(selected);
            _unselectedObject.gameObject.SetActive(!selected);
        }
    }
}
