/*
 * Shows a notification icon on an item until its item definition has been used once, backed by the
 * FTUE item manager found through the service locator. Initialise decides whether to request the
 * icon, and Use records the definition as used and cancels the icon. Usage is keyed by definition
 * id, so other items that share that id stop showing the icon the next time they initialise.
 */
using Moonfrost.Items;
using Moonfrost.Items.Components;
using Moonfrost.Services;
using Moonfrost.FTUE;
using UnityEngine;

namespace Moonfrost.FTUE.Components
{
    public class FTUEItemNotification : ItemComponent<StaticItem, ITarget>
    {
        [SerializeField] private NotificationIconComponent _notificationIconComponent;

        private FTUEItemManager _ftueItemManager;

        /// <summary>
        /// True only while this component has an icon requested and not yet cancelled, so Use
        /// cancels the icon at most once.
        /// </summary>
        private bool _hasNotification;

        public override void Initialise()
        {
            base.Initialise();

            FTUEManager ftueManager = ServiceLocator.Active?.Get<FTUEManager>();
            _ftueItemManager = ftueManager?.FTUEItemManager;
            _hasNotification = ShouldDisplay();
            if (_hasNotification && _notificationIconComponent != null)
            {
                _notificationIconComponent.RequestNotificationIcon();
            }
        }


        protected override void Use(IItemUser user, ITarget target)
        {
            base.Use(user, target);
            if (_ftueItemManager != null)
            {
                _ftueItemManager.SetItemUsed(_owner.Definition.Id, true);
            }

            if (_hasNotification && _notificationIconComponent != null)
            {
                _hasNotification = false;
                _notificationIconComponent.CancelNotificationIcon();
            }
        }

        /// <summary>
        /// Returns false when either the manager or the icon component is missing, so no icon is
        /// requested unless both exist.
        /// </summary>
        private bool ShouldDisplay()
        {
            if (_ftueItemManager == null || _notificationIconComponent == null)
            {
                return false;
            }

            string defId = _owner.Definition.Id;
            return !_ftueItemManager.HasUsedItem(defId);
        }
    }
}
