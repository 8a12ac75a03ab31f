/*
 * Full-screen infographic that blurs the background while open and sets up its page selector. The
 * close button shows from the start only when the FTUE manager says the infographic was already
 * seen; otherwise it stays hidden until the last page. Each opening marks the infographic as seen.
 */
using Moonfrost.FTUE;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.UI.Screens.Infographic
{
    public class InfographicScreen : UIScreenView
    {
        [SerializeField]
        private InfographicPageSelector _infographicPageSelector;

        private int _activeIndex;
        private UIBlurUtility _blurUtility;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);

            // Enable blur.
            _blurUtility = new UIBlurUtility();
            _blurUtility.SetBlur(true);

            if (_infographicPageSelector != null)
            {
                // Defaults to true, so with no FTUE manager the close button shows at once.
                bool isInfographicSeenPreviously = true;
                FTUEManager ftueController = ServiceLocator.Active?.Get<FTUEManager>();
                if (ftueController != null)
                {
                    // Read before marking it seen, so this opening still counts as the first one.
                    isInfographicSeenPreviously = ftueController.InfographicSeen;
                    ftueController.SetInfographicSeen(true);
                }

                _infographicPageSelector.SetupPageSelection(isInfographicSeenPreviously);
            }
        }

        public override void Close()
        {
            _blurUtility.SetBlur(false);
            base.Close();
        }
    }
}
