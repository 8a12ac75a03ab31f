using Moonfrost.Services;
using Moonfrost.UI;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    /// <summary>
    /// Using this component will open the UIScreen as defined,
    /// Generally done by spawning it without an "owner".
    /// </summary>
    public class OpenUIScreenComponent : ItemComponent<StaticItem, ITarget>
    {
        [SerializeField]
        private UIScreenDefinition m_screenDefinition;

        protected override void Use(IItemUser user, ITarget target)
        {
            base.Use(user, target);
            OpenScreen();
        }

        private void OpenScreen()
        {
            if (m_screenDefinition == null) //This could be intentional, so not logging a Warning or Error.
            {
                return;
            }

            UIManager uiManager = ServiceLocator.Active?.Get<UIManager>();

            uiManager?.LoadScreen(m_screenDefinition, null);
        }

    }
}
