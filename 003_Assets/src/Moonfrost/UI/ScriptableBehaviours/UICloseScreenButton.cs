/*
 * Closes the UIScreenView that is nearest above this object, looked up on each enable; without
 * such a screen the call does nothing.
 */
using UnityEngine;
namespace Moonfrost.UI.ScriptableBehaviours
{
    public class UICloseScreenButton : MonoBehaviour
    {
        private UIScreenView _activeScreen;
        
        private void OnEnable()
        {
            _activeScreen = GetComponentInParent<UIScreenView>();
        }

        public void CloseScreen()
        {
            if(_activeScreen == null) return;
            _activeScreen.Close();
        }
    }
}
