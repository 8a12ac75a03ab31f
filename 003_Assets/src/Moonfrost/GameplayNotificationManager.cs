/*
 * Shows short text notifications in a container and registers itself with the UI manager on
 * Initialize. At most _maxVisible are on screen at once; further messages wait in a queue. Each
 * view records its real-time start, and a detached task destroys it after _notificationDuration.
 * Every removal pulls one waiting message and shows it, so the backlog drains one slot at a time.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.Services;
using Moonfrost.UI;
using UnityEngine;

namespace Moonfrost
{
    public class GameplayNotificationManager : UIScreenView
    {
        [SerializeField]
        private GameplayNotificationItemView _notificationPrefab;
        
        [SerializeField]
        private Transform _notificationsContainer;
        [SerializeField]
        private float _notificationDuration = 4f;
        
        [SerializeField]
        private int _maxVisible = 3;
        /// <summary>
        /// Keys are the views on screen, and their count is the capacity check. Real time is used,
        /// so timers keep running when game time is scaled or paused.
        /// </summary>
        private Dictionary<GameplayNotificationItemView, float> _activationTimes = new();
        private Queue<(string, string)> _itemQueue = new Queue<(string, string)>();

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            screenLoader.UIManager.SetGameplayNotificationManager(this);
        }

        public void AddNotification(string typeID, string message)
        {
            if (_activationTimes.Count >= _maxVisible)
            {
                // Queued entries are deduplicated on the pair of type id and message. For example,
                // with 3 visible, the same message sent twice is queued only once.
                var newTuple = (typeID, message);
                if (!_itemQueue.Contains(newTuple))
                {
                    _itemQueue.Enqueue(newTuple);
                }
                return;
            }
            GameplayNotificationItemView itemView = Instantiate(_notificationPrefab, _notificationsContainer);
            itemView.Initialize(message);
            _activationTimes.Add(itemView, Time.realtimeSinceStartup);

            DelayedDestroy(itemView).Forget();
        }
        async UniTask DelayedDestroy(GameplayNotificationItemView itemView)
        {
            while (_activationTimes.ContainsKey(itemView) && _activationTimes[itemView] + _notificationDuration > Time.realtimeSinceStartup)
            {
                await UniTask.Yield();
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

            (string typeID, string message) = _itemQueue.Dequeue();
            AddNotification(typeID, message);
        }
    }
}
