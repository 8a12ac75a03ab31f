/*
 * One selectable character entry: it stores a character name, shows or hides its selection frame
 * on request, and on press raises its inspector-wired event carrying that name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Moonfrost.UI.Screens.CharacterSelection
{
    public class UICharacterButton : MonoBehaviour
    {
        [SerializeField]
        private string _characterName;
        [SerializeField]
        private Image _selectionFrame;
        [SerializeField]
        private UnityEvent<string> _onPressed;

        public string CharacterName => _characterName;

        public void SetSelected(bool selected)
        {
            _selectionFrame.gameObject.SetActive(selected);
        }

        public void OnPressed()
        {
            _onPressed.Invoke(_characterName);
        }
    }
}
