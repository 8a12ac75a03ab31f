/*
 * Counts open notification requests and shows the icon object while at least one is open. For
 * example, two requests and one cancel leave the count at 1 and the icon visible.
 */
using UnityEngine;

namespace Moonfrost
{
    public class NotificationIconComponent : MonoBehaviour
    {
        //PUBLIC METHODS
        public void RequestNotificationIcon()
        {
            _notificationCount++;
            RefreshNotificationIcon();
        }

        public void CancelNotificationIcon()
        {
            // Clamped at zero, so extra cancels do not push later requests below the threshold.
            _notificationCount = Mathf.Max(_notificationCount - 1, 0);
            RefreshNotificationIcon();
        }

        //IMPLEMENTATION
        private void RefreshNotificationIcon()
        {
            if (_notificationIconContainer == null)
            {
                // Without a container the count still changes; only the display is skipped.
                return;
            }

            _notificationIconContainer.SetActive(_notificationCount > 0);
        }

        //EDITOR EXPOSED
        [SerializeField] private GameObject _notificationIconContainer;
        private int _notificationCount;
    }
}
