/*
 * Screen view for a crafting site that wires crafting services into its component controller and
 * keeps the controller's widgets in step with crafting progress. Initialize fetches the services
 * from the active ServiceLocator and passes them to the controller along with a craft-result
 * callback. It then stores the payload, subscribes to progress changes for the payload's crafter
 * and site, and starts an asynchronous data load. Successful craft actions and progress
 * notifications both lead to one deferred refresh per frame, while failed results go to the error
 * panel. Close tears these down in order: controller cleanup, unsubscribe while the payload still
 * holds the ids, stop any pending refresh, then the base close.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Serialization;
using Moonfrost.Crafting;
using Moonfrost.Crafting.Data;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Crafting.Workers;
using Moonfrost.Crafting.Workers.Progress;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.UI.Crafting.Components;
using CALVAREN.Items.Data;
using Moonfrost.UI.Screens.StartScreen;

namespace Moonfrost.UI.Crafting
{
    public class UICraftingDefaultView : UIScreenView
    {
        /// <summary>
        /// Holds the widgets and recipe state; it receives every service and the craft callback in
        /// Init.
        /// </summary>
        [FormerlySerializedAs("m_componentController")] [SerializeField] private UICraftingDefaultViewComponentController _componentController;
        [FormerlySerializedAs("m_craftingErrorPanel")] [SerializeField] private UICraftingErrorPanel _craftingErrorPanel;

        /// <summary>
        /// These services are filled by GatherDependencies and handed on to the component
        /// controller; only the subscriber is used directly here.
        /// </summary>
        private ICraftingRecipeDataLoader _craftingRecipeFetcher;
        private ICraftingProgressChecker _craftingProgressChecker;
        private ICraftingProgressModifier _craftingProgressModifier;
        private ICraftingProgressSubscriber _craftingProgressSubscriber;
        private IGameTime _gameTime;
        private IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;
        private PlayerProfile _playerProfile;

        /// <summary>
        /// Supplies the crafter and site ids for subscribing and unsubscribing, so it must stay set
        /// until Unsubscribe has run.
        /// </summary>
        private CraftingDefaultViewPayload _payload;
        /// <summary>
        /// Non-null while a deferred refresh is pending, which lets RefreshComponents skip
        /// duplicate requests.
        /// </summary>
        private Coroutine _refreshComponentsRoutine;

        /// <summary>
        /// Dependencies are gathered again on a second Initialize, but this flag stops the
        /// controller setup and data load from repeating, so a later payload is ignored.
        /// </summary>
        private bool _initialised = false;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);

            // The cast gives null when the loader's definition is of another type; Subscribe and
            // Unsubscribe then do nothing.
            CraftingDefaultViewPayload payload = screenLoader.DataDefinition as CraftingDefaultViewPayload;

            GatherDependencies();

            if (_initialised)
                return;

            _craftingErrorPanel?.HideError();

            _componentController?.Init(
                _craftingRecipeFetcher,
                _craftingProgressChecker,
                _craftingProgressModifier,
                _gameTime,
                _itemAccessorLoader,
                _playerProfile,
                OnCraftActionPerformed
            );

            RefreshView(payload);

            _initialised = true;
        }

        public override void Close()
        {
            // The controller cleanup runs before the payload is cleared.
            _componentController?.CleanUp();

            // Unsubscribe reads the ids from _payload, so it must run before _payload is set to
            // null below.
            Unsubscribe();

            if (_refreshComponentsRoutine != null)
            {
                StopCoroutine(_refreshComponentsRoutine);
                _refreshComponentsRoutine = null;
            }

            _payload = null;
            // The base close destroys the game object and raises the loader's OnClosed.
            base.Close();
        }

        public override bool OnBackPressed()
        {
            Close();

            // Unlike the base class, which returns false, this returns true after the screen has
            // closed.
            return true;
        }

        /// <summary>
        /// Bindable on a back button
        /// </summary>
        public void OnBack()
        {
            Close();
        }

        /// <summary>
        /// A Success result refreshes the widgets. Any other result is shown on the error panel
        /// when one is assigned, and the widgets stay as they are.
        /// </summary>
        private void OnCraftActionPerformed(CraftResult craftResult)
        {
            if (craftResult.Result == CraftResultEnum.Success)
            {
                RefreshComponents();

                return;
            }

            if (_craftingErrorPanel != null)
                _craftingErrorPanel.ShowError(craftResult);
        }

        /// <summary>
        /// The progress argument is not read; any change at this crafter and site triggers a full
        /// refresh.
        /// </summary>
        private void OnCraftingRecipeChanged(CraftingRecipeProgress craftingRecipeProgress)
        {
            RefreshComponents();
        }

        /// <summary>
        /// Because _payload is assigned first, Unsubscribe removes any existing handler for the new
        /// crafter and site before Subscribe adds it, so the handler is never registered twice for
        /// them.
        /// </summary>
        private void RefreshView(CraftingDefaultViewPayload payload)
        {
            _payload = payload;

            Unsubscribe();
            Subscribe();

            // The load is not awaited; the controller shows its loading icon until the load
            // finishes and redraws.
            _componentController?.RefreshData(payload).Forget();
        }

        private void Subscribe()
        {
            if (_payload != null)
            {
                _craftingProgressSubscriber.SubscribeCrafterCraftingSite(
                    _payload.CrafterId,
                    _payload.CraftingSiteId,
                    OnCraftingRecipeChanged
                );
            }
        }

        private void Unsubscribe()
        {
            if (_payload != null)
            {
                _craftingProgressSubscriber.UnsubscribeCrafterCraftingSite(
                    _payload.CrafterId,
                    _payload.CraftingSiteId,
                    OnCraftingRecipeChanged
                );
            }
        }

        /// <summary>
        /// Requests made while a refresh is pending are dropped. For example, a craft success and a
        /// progress event in the same frame produce one redraw.
        /// </summary>
        private void RefreshComponents()
        {
            if (_refreshComponentsRoutine == null)
                _refreshComponentsRoutine = StartCoroutine(RefreshComponentsRoutine());
        }

        private System.Collections.IEnumerator RefreshComponentsRoutine()
        {
            // Waiting for the end of the frame lets all of that frame's changes settle before the
            // widgets are read.
            yield return new WaitForEndOfFrame();

            _componentController?.RefreshComponents();

            // Clearing the handle after the redraw lets the next request start a new routine.
            _refreshComponentsRoutine = null;
        }

        /// <summary>
        /// The CraftingProgressManager serves as both the progress checker and the progress
        /// modifier. WorldState provides the game time and ItemDataService provides the item
        /// accessors.
        /// </summary>
        private void GatherDependencies()
        {
            CraftingRecipeDataService craftingRecipeDataService = ServiceLocator.Active.Get<CraftingRecipeDataService>();

            _craftingRecipeFetcher = craftingRecipeDataService.CraftingRecipeDataLoader;

            CraftingProgressManager craftingProgressManager = ServiceLocator.Active.Get<CraftingProgressManager>();

            _craftingProgressChecker = craftingProgressManager;
            _craftingProgressModifier = craftingProgressManager;
            _craftingProgressSubscriber = craftingProgressManager.ProgressSubscriber;

            _itemAccessorLoader = ServiceLocator.Active.Get<ItemDataService>();

            _gameTime = ServiceLocator.Active.Get<WorldState>();

            _playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
        }
    }
}
