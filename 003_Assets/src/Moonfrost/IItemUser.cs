using System;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost
{
    // Whoever uses items: picks loot up, sits down, waits on its animation events.
    public interface IItemUser
    {
        bool CanPickupItem(ClientItemAccessor itemDefinition, int quantity);

        bool PickUpItem(ClientItemAccessor itemDefinition, int quantity);

        void TakeSeat(Transform attachmentPoint);

        /// <summary>
        /// Unsubscribe with the same delegate instance, or the callback stays registered.
        /// </summary>
        void SubscribeAnimationCallback(Action<string> callback);

        void UnsubscribeAnimationCallback(Action<string> callback);
    }
}
