/*
 * A closing screen whose open state follows its GameObject's active flag. It can quit the
 * application, and when the application quits it opens the configured survey link if one is set.
 */
using UnityEngine;

namespace Moonfrost.UI
{
    public class EndOfEventView : UIScreenView
    {
        [SerializeField]
        private string _eventSurveyLink;

        /// <summary>
        /// The setter ignores assignments, so IsOpen only ever reports activeSelf.
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                return gameObject.activeSelf;
            }
            set
            {
            }

        }

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
        }

        private void OnApplicationQuit()
        {
            if (!string.IsNullOrEmpty(_eventSurveyLink))
                Application.OpenURL(_eventSurveyLink);
        }

        public void QuitGame()
        {
            Application.Quit();
        }
    }
}
