/*
 * Shows loot pickups from the player's tool and build inventories as timed side notifications, at
 * most _maxVisible at once, with the rest queued. With stacking on, one view exists per item Id,
 * and a repeat pickup adds to its quantity and restarts its timer. With stacking off, a pickup of
 * n items becomes n separate single-item notifications. A detached task removes each view by
 * polling real time, and every removal shows the next queued entry.
 */
using CALVAREN.Items.Data;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.UI;
using UnityEngine;

namespace Moonfrost
{
    public class UISideNotificationManager : UIScreenView
    {
        [SerializeField]
        private UISideNotificationItemView _notificationPrefab;
        
        [SerializeField]
        private Transform _notificationsContainer;
        [SerializeField]
        private float _notificationDuration = 4f;
        
        [SerializeField]
        private int _maxVisible = 3;
        [SerializeField]
        private bool _allowStacking = true;
        [SerializeField]
        private float _minNotificationDuration = 1f;
        private Dictionary<string, UISideNotificationItemView> _notificationItems = new();
        private Dictionary<UISideNotificationItemView, float> _activationTimes = new();
        private Queue<(ClientItemAccessor, int)> _itemQueue = new Queue<(ClientItemAccessor, int)>();

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            screenLoader.UIManager.SetSideNotificationManager(this);
            
            var playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
            if (playerProfile != null)
            {
                playerProfile.ToolInventory.OnItemAddedToInventory += AddLootNotification;
                playerProfile.BuildInventory.OnItemAddedToInventory += AddLootNotification;
            }
        }

        public void AddLootNotification(ItemAccessor item, int quantity)
        {
            ClientItemAccessor clientItem = item as ClientItemAccessor;
            if (_allowStacking)
            {
                AddLootNotificationImpl(clientItem, quantity);
            }
            else
            {
                for (var i = 0; i < quantity; i++)
                {
                    AddLootNotificationImpl(clientItem, 1);
                }
            }
        }
        
        private void AddLootNotificationImpl(ClientItemAccessor item, int quantity)
        {
            UISideNotificationItemView itemView;
            // An item already on screen is merged before the capacity check, so it never queues.
            if (_allowStacking && _notificationItems.ContainsKey(item.Id))
            {
                itemView = _notificationItems[item.Id];
                itemView.AddQuantity(quantity);
                _activationTimes[itemView] = Time.realtimeSinceStartup;
                return;
            }

            if (_activationTimes.Count >= _maxVisible)
            {
                // Queued entries keep their quantity and go back through AddLootNotification, so a
                // stackable entry can merge into a view opened in the meantime.
                _itemQueue.Enqueue((item, quantity));
                return;
            }
            itemView = Instantiate(_notificationPrefab, _notificationsContainer);
            itemView.Initialize(item, quantity);
            if (_allowStacking)
            {
                _notificationItems.Add(item.Id, itemView);
            }
            _activationTimes.Add(itemView, Time.realtimeSinceStartup);

            DelayedDestroy(item, itemView).Forget();
        }

        async UniTask DelayedDestroy(ClientItemAccessor item, UISideNotificationItemView itemView)
        {
            // A view stays until its timer passes _notificationDuration; without stacking, a
            // non-empty queue shortens that to _minNotificationDuration. For example, with 3
            // visible, duration 4 and minimum 1, picking up 5 items shows 3 and queues 2. Views
            // start leaving after about 1 s while entries wait, and once the queue is empty the
            // remaining ones run their full 4 s.
            while (_activationTimes.ContainsKey(itemView) 
                && _activationTimes[itemView] + _notificationDuration > Time.realtimeSinceStartup
                && (_allowStacking || _itemQueue.Count == 0 || _activationTimes[itemView] + _minNotificationDuration > Time.realtimeSinceStartup))
            {
                await UniTask.Yield();
            }

            if (_allowStacking)
            {
                // Removing the Id lets the next pickup of that item open a new view.
                _notificationItems.Remove(item.Id);
            }
            _activationTimes.Remove(itemView);
            Destroy(itemView.gameObject);
            DequeueNotification();
        }

        private void DequeueNotification()
        {
            if (_itemQueue.Count <= 0)
            {
                return;
            }

            var (item, quantity) = _itemQueue.Dequeue();
            AddLootNotification(item, quantity);
        }
    }
}
