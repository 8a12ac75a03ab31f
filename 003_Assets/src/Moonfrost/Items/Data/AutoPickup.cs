/*
 * Pulls loot toward this object when a loot collider enters its trigger. OnTriggerEnter keeps only
 * colliders on the configured layers that carry a LootItem, then TryPickup acts in one of two
 * ways. If the loot's pickup delay has passed, it starts the attraction at once. Otherwise it
 * starts a coroutine that waits out the remaining delay and then attracts the loot. A dictionary
 * keyed by the loot's instance ID stops a second coroutine being scheduled for the same loot while
 * one is pending, and each coroutine removes its own entry when it finishes.
 */
using Moonfrost.Items.LootItems;
using Moonfrost.Services;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.Items.Data
{
    [RequireComponent(typeof(Collider))]
    public class AutoPickup : MonoBehaviour
    {
        [field: SerializeField]
        [field: Tooltip("How long does it take the item to reach the character model during auto-pickup?")]
        public float TravelTime { get; private set; } = 0.5f;

        [SerializeField]
        private LayerMask m_lootItemLayerMask;

        private Dictionary<int, Coroutine> m_scheduledPickups = new Dictionary<int, Coroutine>();

        private void TryPickup(LootItem loot)
        {
            var instanceId = loot.GetInstanceID();
            if (loot.IsReady())
            {
                var itemUser = ServiceLocator.Active
                    .Get<Character.CharacterMaster>()
                    .PlayerCharacter.ItemUser;

                loot.PickupAttract(itemUser, transform, TravelTime);
            }
            else if (!m_scheduledPickups.ContainsKey(instanceId))
            {
                var coroutine = StartCoroutine(SchedulePickup(instanceId, loot));
                m_scheduledPickups.Add(instanceId, coroutine);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (InLayerMask(other))
            {
                var loot = other.GetComponent<LootItem>();
                if (loot != null)
                {
                    TryPickup(loot);
                }
            }
        }

        private IEnumerator SchedulePickup(int instanceId, LootItem lootItem)
        {
            var time = lootItem.GetTimeToBeReady();
            yield return new WaitForSeconds(time);
            // The loot may have been destroyed during the wait; Unity's overloaded null check on
            // the component catches that case.
            if (lootItem != null)
            {
                var itemUser = ServiceLocator.Active
                    .Get<Character.CharacterMaster>()
                    .PlayerCharacter.ItemUser;

                lootItem.PickupAttract(itemUser, transform, TravelTime);
            }

            // The entry is removed whether or not the loot still exists, so a later trigger entry
            // can schedule it again.
            m_scheduledPickups.Remove(instanceId);
        }

        private bool InLayerMask(Collider other)
        {
            return other != null &&
                other.gameObject != null &&
                (1 << other.gameObject.layer & m_lootItemLayerMask) != 0;
        }
    }
}
