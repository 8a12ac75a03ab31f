/*
 * One row in the server popup. It stores its owning panel and its list index, and a click hands
 * that index back to the panel's SelectConfig.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.Screens.StartScreen
{
    public class ServerSelectEntry: MonoBehaviour
    {
        [SerializeField] private TMP_Text _environmentNameContainer;
        [SerializeField] private GameObject _selection;

        private ServerSelectionPanel _panel;
        private int _index;

        /// <summary>
        /// Must be called before OnClick, which otherwise has no panel to call.
        /// </summary>
        public void SetContext(ServerSelectionPanel panel, int index)
        {
            _panel = panel;
            _index = index;
        }

        public void SetName(string name)
        {
            _environmentNameContainer.text = name;
        }

        public void SetSelected(bool state)
        {
            _selection.SetActive(state);
        }

        public void OnClick()
        {
            _panel.SelectConfig(_index);
        }
    }
}
