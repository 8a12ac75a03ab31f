/*
 * Opens the assigned screen through the active UIManager with no payload; nothing happens when the
 * definition, locator or manager is missing.
 */
using UnityEngine;
using Moonfrost.Services;

namespace Moonfrost.UI.ScriptableBehaviours
{
    public class UIOpenScreenButton : MonoBehaviour
    {
        [SerializeField] private UIScreenDefinition m_screenDefinition;

        public void OpenScreen()
        {
            if (m_screenDefinition == null) return;

            var uiManager = ServiceLocator.Active?.Get<UIManager>();
            uiManager?.LoadScreen(m_screenDefinition, null);
        }
    }
}
