/*
 * Registered as a game service, it reports successful initialization only when it was given a
 * player profile. Reads go straight to the profile's container, which may be null and then yields
 * null progress. Adding creates the container on demand, while removing does nothing to an absent
 * one. Subscribers are multicast delegates keyed by crafter and site, and both adding and removing
 * invoke them with the affected recipe progress.
 */
using System;
using System.Collections.Generic;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.PlayerData;
using Moonfrost.Services;

namespace Moonfrost.Crafting.Workers.Progress
{
    /// <summary>
    /// The session's crafting progress: reads and writes the player profile's progress container (replaced on each
    /// load) and tells the subscribers of a crafter and site when a recipe progress is added or removed there.
    /// </summary>
    public class CraftingProgressManager : IGameService, ICraftingProgressChecker, ICraftingProgressModifier, ICraftingProgressSubscriber
    {
        private readonly PlayerProfile _playerProfile;
        /// <summary>
        /// One combined delegate per (crafter, site) pair; a key is dropped once its last callback
        /// unsubscribes.
        /// </summary>
        private readonly Dictionary<(string crafterId, string craftingSiteId), Action<CraftingRecipeProgress>> _subscribers = new();

        public CraftingProgressManager(PlayerProfile playerProfile)
        {
            _playerProfile = playerProfile;
        }

        /// <summary>
        /// The service name is the runtime type name, so a subclass reports its own name.
        /// </summary>
        public string Name => GetType().Name;

        public ICraftingProgressSubscriber ProgressSubscriber => this;

        public void Initialize(Action<bool> callback)
        {
            callback?.Invoke(_playerProfile != null);
        }

        public void Destroy()
        {
            // Only subscribers are dropped; the profile's progress is left as it is.
            _subscribers.Clear();
        }

        public CraftingProgress GetCrafterProgress(string crafterId, string craftingSiteId)
        {
            return _playerProfile.CraftingProgress?.GetCrafterProgress(crafterId, craftingSiteId);
        }

        public void AddCrafterRecipeProgress(string crafterId, string craftingSiteId, CraftingRecipeProgress crafterRecipeProgress)
        {
            // The container is created on the first add, with null passed to its constructor.
            _playerProfile.CraftingProgress ??= new CraftingProgressDictionaryContainer(null);
            _playerProfile.CraftingProgress.AddCrafterRecipeProgress(crafterId, craftingSiteId, crafterRecipeProgress);
            Notify(crafterId, craftingSiteId, crafterRecipeProgress);
        }

        public void RemoveCrafterRecipeProgress(string crafterId, string craftingSiteId, CraftingRecipeProgress crafterRecipeProgress)
        {
            _playerProfile.CraftingProgress?.RemoveCrafterRecipeProgress(crafterId, craftingSiteId, crafterRecipeProgress);
            // Subscribers are notified even when there was no container to remove from.
            Notify(crafterId, craftingSiteId, crafterRecipeProgress);
        }

        public void SubscribeCrafterCraftingSite(string crafterId, string craftingSiteId, Action<CraftingRecipeProgress> callback)
        {
            var key = (crafterId, craftingSiteId);
            // For a new key callbacks is null, and null plus callback is just callback, so the
            // first subscription needs no special case. Subscribing the same callback twice makes
            // it run twice.
            _subscribers.TryGetValue(key, out var callbacks);
            _subscribers[key] = callbacks + callback;
        }

        public void UnsubscribeCrafterCraftingSite(string crafterId, string craftingSiteId, Action<CraftingRecipeProgress> callback)
        {
            var key = (crafterId, craftingSiteId);
            if (_subscribers.TryGetValue(key, out var callbacks))
            {
                // Delegate removal takes out the last matching occurrence. A null result means no
                // callbacks remain, so the key is removed.
                callbacks -= callback;
                if (callbacks == null)
                {
                    _subscribers.Remove(key);
                }
                else
                {
                    _subscribers[key] = callbacks;
                }
            }
        }

        private void Notify(string crafterId, string craftingSiteId, CraftingRecipeProgress recipeProgress)
        {
            if (_subscribers.TryGetValue((crafterId, craftingSiteId), out var callbacks))
            {
                // Callbacks run synchronously in subscription order; an exception from one stops
                // the ones after it.
                callbacks?.Invoke(recipeProgress);
            }
        }
    }
}
