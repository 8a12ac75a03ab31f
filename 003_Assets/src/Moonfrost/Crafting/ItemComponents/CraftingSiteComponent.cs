/*
 * Item component that makes a static item act as a crafting site. On Initialise it resolves
 * services from the active locator, subscribes to this site's crafting progress and to recipe-seen
 * changes, then drives a status component and a notification icon for unseen recipes in its list.
 * Using the item opens the crafting screen for this site.
 */
using System;
using System.Linq;

using Moonfrost.AudioSystem;
using Moonfrost.Crafting.Data;
using Moonfrost.Crafting.Data.Containers;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers.Progress;
using Moonfrost.Items;
using Moonfrost.Items.Components;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.UI;
using Moonfrost.UI.Crafting;

using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;

namespace Moonfrost.Crafting.ItemComponents
{
	public class CraftingSiteComponent : ItemComponent<StaticItem, ITarget>
	{
		#region Variables

		[SerializeField] private LocalizedString               _name;
		[SerializeField] private Sprite                        _craftingSiteIcon;
		[FormerlySerializedAs("m_recipeList")]
		[SerializeField] private CraftingRecipeList            _recipeList;
		[FormerlySerializedAs("m_siteStatusComponent")]
		[SerializeField] private CraftingSiteStatusComponent   _siteStatusComponent;
		[SerializeField] private NotificationIconComponent     _iconNotificationComponent;
		[FormerlySerializedAs("_crafingUIDefinition")]
		[SerializeField] private UIScreenDefinition            _craftingUIDefinition;
		[SerializeField] private Audio.Data.AudioSFXConfigBase _sfxOnComplete;

		private ICraftingProgressChecker _craftingProgressChecker;
		private ICraftingProgressSubscriber _craftingProgressSubscriber;
		private IGameTime _gameTime;
		private PlayerProfile _playerProfile;

		/// <summary>
		/// Guards the one-time lookup of the progress manager; game time and profile are looked up
		/// again on every Initialise.
		/// </summary>
		private bool _initialised;
		/// <summary>
		/// True while a notification icon request is outstanding, so request and cancel are sent
		/// only on a change.
		/// </summary>
		private bool _requestedIcon;

		#endregion // Variables

		#region Item Component Callbacks

		public override void Initialise()
		{
			base.Initialise();

			if (!_initialised)
			{
				var manager                = ServiceLocator.Active?.Get<CraftingProgressManager>();
				_craftingProgressChecker   = manager;
				// The checker and subscriber both come from CraftingProgressManager; if it is not
				// registered, both stay null and progress subscription and refresh are skipped.
				_craftingProgressSubscriber = manager?.ProgressSubscriber;
				_initialised               = true;
			}
			_gameTime = ServiceLocator.Active?.Get<WorldState>();
			_playerProfile = ServiceLocator.Active?.Get<PlayerProfile>();

			Subscribe();

			// InitComponents must run before RefreshComponents, because RefreshState may start a
			// timer, and the timer routine ends without calling back if the finish callback is not
			// set yet.
			InitComponents();

			RefreshComponents();
		}

		

		public override void OnDestroyed(DestructionParameters destructionParameters)
		{
			base.OnDestroyed(destructionParameters);

			Unsubscribe();
		}

		protected override void Use(IItemUser user, ITarget target)
		{
			base.Use(user, target);

			OpenUI();
		}

		public void OpenUI()
		{
			string crafterId = GetCrafterId();
			string siteId = GetCraftingSiteId();

			var payload = new CraftingDefaultViewPayload(crafterId, siteId, _name, _craftingSiteIcon, _recipeList);
			ServiceLocator.Active?.Get<UIManager>().LoadScreen(_craftingUIDefinition, payload);
		}

		#endregion // Item Component Callbacks

		#region Setup

		private void Subscribe()
		{
			if (_craftingProgressSubscriber != null)
			{
				var crafterId = GetCrafterId();
				var craftingSiteId = GetCraftingSiteId();
				_craftingProgressSubscriber.SubscribeCrafterCraftingSite(crafterId, craftingSiteId, OnCraftingProgressUpdated);
			}

            if (_playerProfile != null) {
				_playerProfile.UnlockingData.OnRecipSeenChange += OnRecipSeenChange;
            }
        }

		/// <summary>
		/// Recomputes the IDs the same way Subscribe does, so the same crafter and site pair is
		/// unsubscribed.
		/// </summary>
		private void Unsubscribe()
		{
			if (_craftingProgressSubscriber != null)
			{
				var crafterId = GetCrafterId();
				var craftingSiteId = GetCraftingSiteId();
				_craftingProgressSubscriber.UnsubscribeCrafterCraftingSite(crafterId, craftingSiteId, OnCraftingProgressUpdated);
			}

			if (_playerProfile != null) {
				_playerProfile.UnlockingData.OnRecipSeenChange -= OnRecipSeenChange;
			}
		}

		private void InitComponents()
		{
			if (_siteStatusComponent != null)
			{
				_siteStatusComponent.Init(OnTimerFinished);
			}
			UpdateNotificationIcon();
		}

		/// <summary>
		/// Shows the icon when any unseen recipe in the profile is in this site's list; for
		/// example, unseen {A, C} with list {B, C} requests it once, and a later call after C is
		/// seen cancels it. Requires _recipeList whenever there are unseen recipes.
		/// </summary>
		private void UpdateNotificationIcon() {
			bool requestIcon = false;
			if (_playerProfile != null) {
				foreach (var recipeId in _playerProfile.UnlockingData.UnseenRecipes) {
					
					if (_recipeList.RecipeIdArray.Contains(recipeId)) {
						requestIcon = true;
						break;
					}
				}
				if (requestIcon && !_requestedIcon) {
					_requestedIcon = true;
					_iconNotificationComponent.RequestNotificationIcon();
				} else if (!requestIcon && _requestedIcon) {
					_requestedIcon = false;
					_iconNotificationComponent.CancelNotificationIcon();
				}
			}
		}

		/// <summary>
		/// Reads the current progress for this crafter and site and lets the status component pick
		/// its state and timer; skipped when either is missing.
		/// </summary>
		private void RefreshComponents()
		{
			if (_siteStatusComponent != null && _craftingProgressChecker != null)
			{
				var crafterId = GetCrafterId();
				var craftingSiteId = GetCraftingSiteId();
				var progress = _craftingProgressChecker.GetCrafterProgress(crafterId, craftingSiteId);
				_siteStatusComponent.RefreshState(progress, _gameTime);
			}
		}

        #endregion // Setup

        private void OnRecipSeenChange(string recipe) {
            UpdateNotificationIcon();
        }


        /// <summary>
        /// Called when the status timer ends; refreshing re-reads progress, so a craft that has now
        /// finished switches the site to its finished state before the completion sound plays.
        /// </summary>
        private void OnTimerFinished()
		{
			// Invoke timer finished logic
			RefreshComponents();

			if (_sfxOnComplete != null)
			{
				ServiceLocator.Active.Get<AudioManager>().PlaySFX(_sfxOnComplete);
			}
		}

		private string GetCrafterId()
		{
			// For now, all crafting station is only for player
			return string.Empty;
		}

		/// <summary>
		/// Progress is keyed per owning item through its ID.
		/// </summary>
		private string GetCraftingSiteId()
		{
			return _owner.ID;
		}

		#region Crafting API

		/// <summary>
		/// The updated entry is ignored, and the whole site state is re-read instead.
		/// </summary>
		private void OnCraftingProgressUpdated(CraftingRecipeProgress craftingRecipeProgress)
		{
			RefreshComponents();
		}

		#endregion // Crafting API
	}
}
