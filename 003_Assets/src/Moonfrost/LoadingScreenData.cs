/*
 * Carries loading progress to the loading screen view through events. Enable starts the screen
 * hidden and hooks the view's handlers; after that, Show, NotifyWorkProgress and Hide drive it.
 */
using Moonfrost.UI;
using UnityEngine;

namespace Moonfrost
{
    public class LoadingScreenData : UIDataDefinition
    {
        public int CurrentWork;
        public int MaxWork = 1;
        public System.Action<int> OnWorkProgress;
        public System.Action OnHide;
        public System.Action<int> OnShow;

        public void NotifyWorkProgress(int progressAmount = 1)
        {
            // Progress is an absolute amount, not an increment: calling with 3 sets CurrentWork to
            // 3.
            CurrentWork = progressAmount;
            OnWorkProgress?.Invoke(progressAmount);
        }

        public void Hide()
        {
            OnHide?.Invoke();
        }

        public void Show(int workTotal = 1)
        {
            MaxWork = workTotal;
            OnShow?.Invoke(workTotal);
        }

        public override void Enable(GameObject screen)
        {
            base.Enable(screen);
            screen.SetActive(false);
            screen.GetComponent<LoadingScreenView>().Initialize(this);
        }
    }
}
