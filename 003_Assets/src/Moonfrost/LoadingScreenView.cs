/*
 * Loading screen driven by LoadingScreenData events: it shows itself and resets the bar on show,
 * fills the bar on progress and hides on hide.
 */
using Moonfrost.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost
{
    public class LoadingScreenView : UIScreenView
    {
        [SerializeField]
        private Image _loadingBar;
        private int _currentWork;
        private int _maxWork = 1;

        public void Initialize(LoadingScreenData data)
        {
            data.OnWorkProgress += OnWorkProgress;
            data.OnHide += OnHide;
            data.OnShow += OnShow;
        }

        private void OnShow(int workTotal)
        {
            _maxWork = workTotal;
            _currentWork = 0;
            _loadingBar.fillAmount = 0;
            gameObject.SetActive(true);
        }

        private void OnWorkProgress(int progress)
        {
            _currentWork = progress;
            // Fill is progress over the total, clamped to 0–1: 3 of 4 gives 0.75, while 6 of 4
            // stays at 1.
            _loadingBar.fillAmount = Mathf.Clamp01(_currentWork / (float)_maxWork);
        }

        private void OnHide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns true for every back press, whatever the loading state.
        /// </summary>
        public override bool OnBackPressed()
        {
            return true;
        }
    }
}
