/*
 * Game service that owns every UI screen. It runs screen loads one at a time through a queue.
 * Loaded screens go into layers, held as a list of lists in which only the last layer is live, or
 * into a detached list outside the layers. A shared "player input blocked" flag is kept in step
 * with what is on screen. Each UIScreenLoader is wired to call back here when it loads, to refresh
 * overlays and start the next queued load, and when it closes, to leave its layer and re-enable
 * what lies beneath. The service also forwards notifications to optional managers and drives one
 * loading screen.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Moonfrost.Data;
using Moonfrost.Data.DataLoading;
using Moonfrost.Data.FormatLoaders;
using Moonfrost.Data.ResourceLoading;
using Moonfrost.Input;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.UI
{
    public class UIManager : IGameService
    {
        private const string kInputSystemPath = "Moonfrost/UI/InputSystem";
        /// <summary>
        /// Each inner list is one layer, and the last layer is on top. It starts with one empty
        /// base layer, which RemoveStack never removes, so Last() always has a list to read.
        /// </summary>
        private List<List<UIScreenLoader>> _screenStack = new()
        {
            new()
        };
        /// <summary>
        /// Screens spawned with the Detached policy. They sit outside the layers and are shown or
        /// hidden as a group.
        /// </summary>
        private List<UIScreenLoader> _detached = new();

        /// <summary>
        /// Loaders waiting while another load is in progress. _isLoading stays true from the first
        /// LoadScreen until this queue is drained.
        /// </summary>
        private Queue<UIScreenLoader> _loadQueue = new();

        private bool _isLoading = false;
        private bool _globalUIEnabled = true;

        private UIStatusMediator _uiStatusMediator;
        private UISideNotificationManager _sideNotificationManager;
        private UIErrorManager _uiErrorManager;
        private GameplayNotificationManager _gameplayNotificationManager;

        public string Name => "UIManager";

        public bool GlobalUIEnabled => _globalUIEnabled;

        public IUIStatusProvider UIStatusProvider => _uiStatusMediator;

        public UIErrorManager ErrorManager => _uiErrorManager;

        public void Initialize(System.Action<bool> callback)
        {
            InitTask(callback).Forget();
        }

        public void Destroy()
        {
            _uiErrorManager.CleanUp();
        }

        /// <summary>
        /// The status mediator is created first because the input manager is handed it here. Next,
        /// the persistent input-system prefab is spawned and the back button is hooked. The error
        /// config is awaited before success is reported, and the callback is only ever passed true.
        /// </summary>
        private async UniTaskVoid InitTask(System.Action<bool> callback)
        {
            _uiStatusMediator = new UIStatusMediator();
            AddressablesResourceLoader<string, GameObject> addressablesResourceLoader = new();
            GameObjectFormatLoader<GameObject> gameObjectFormatLoader = new();
            SimpleDataLoader<GameObject, string, GameObject> loader = new(gameObjectFormatLoader, addressablesResourceLoader);

            // The instantiated input-system object is kept across scene loads.
            Object.DontDestroyOnLoad(Object.Instantiate(loader.Get(kInputSystemPath)));
            InputManager inputManager = ServiceLocator.Active.Get<InputManager>();
            inputManager.UIInputMap.OnBackButtonAction += OnBackButtonPressed;
            inputManager.InjectUIStatusProvider(_uiStatusMediator);

            _uiErrorManager = new UIErrorManager();
            await _uiErrorManager.InitAsync();

            callback?.Invoke(true);
        }

        /// <summary>
        /// Returns the loader at once, and the screen appears later. If another load is in
        /// progress, this loader waits in the queue. Handlers run in subscription order: on load,
        /// overlays refresh and then the next queued load starts; on close, the screen leaves its
        /// layer and then overlays refresh.
        /// </summary>
        public UIScreenLoader LoadScreen(UIScreenDefinition definition, UIDataDefinition dataDefinition = null)
        {
            UIScreenLoader loader = new UIScreenLoader(this, definition, dataDefinition);

            loader.OnLoaded += RefreshStackOverlay;
            // The next load starts only from here, once a screen has finished loading, which is
            // what makes loads run one at a time.
            loader.OnLoaded += (loader) => { ProcessNextInQueue(); };
            loader.OnClosed += (loader) => { RemoveFromStack(loader); };
            loader.OnClosed += RefreshStackOverlay;

            if (_isLoading)
            {
                _loadQueue.Enqueue(loader);
            }
            else
            {
                _isLoading = true;
                CoLoadScreen(loader).Forget();
            }

            return loader;
        }

        /// <summary>
        /// Yields once before touching the layers. It then places the loader according to its spawn
        /// policy, works out its sort order and awaits the load.
        /// </summary>
        private async UniTaskVoid CoLoadScreen(UIScreenLoader screenLoader)
        {
            await UniTask.Yield();

            switch (screenLoader.Definition.spawnPolicy)
            {
                case UISpawnPolicy.Additive:
                    {
                        _screenStack.Last().Add(screenLoader);
                        break;
                    }
                // Both exclusive policies disable the current top layer and push a new layer that
                // holds only this screen. The covered layer is re-enabled when this new layer
                // empties and is removed.
                case UISpawnPolicy.Exclusive:
                case UISpawnPolicy.ExclusiveInclDetached:
                    {
                        DisableStack(_screenStack.Count - 1);
                        _screenStack.Add(new List<UIScreenLoader>()
                    {
                        screenLoader
                    });
                        break;
                    }
                case UISpawnPolicy.Detached:
                    {
                        _detached.Add(screenLoader);
                        break;
                    }
            }

            // Uses ZOrderOverride when it is set. Otherwise it uses the top layer's count after
            // insertion: the third screen in a layer gets 3 and draws above the first two. A
            // detached screen gets the top layer's count even though it is not in that layer.
            screenLoader.sortOrder = screenLoader.DataDefinition != null && screenLoader.DataDefinition.ZOrderOverride.HasValue ? screenLoader.DataDefinition.ZOrderOverride.Value : _screenStack.Last().Count;
            await screenLoader.Load();

            // OnLoaded already ran the input-blocking check inside Load. This turns the flag on
            // for a blocking screen after the check, and only later layer or detached changes can
            // clear it.
            if (screenLoader.Definition.blockPlayerInput)
            {
                _uiStatusMediator.SetIsPlayerInputBlocked(true);
            }
        }


        /// <summary>
        /// Called from each loader's OnLoaded. It starts the next queued load, or clears _isLoading
        /// when the queue is empty so the next LoadScreen starts straight away.
        /// </summary>
        private void ProcessNextInQueue()
        {
            if (_loadQueue.TryDequeue(out UIScreenLoader loader))
            {
                CoLoadScreen(loader).Forget();
            }
            else
            {
                _isLoading = false;
            }
        }

        /// <summary>
        /// Ignores null loaders and loaders with no instance yet, such as one still loading.
        /// Closing is passed to the screen's view.
        /// </summary>
        public void CloseScreen(UIScreenLoader screenLoader)
        {
            if (screenLoader == null)
            {
                return;
            }

            if (screenLoader.ScreenInstance != null)
            {
                screenLoader.ScreenView.Close();
            }

        }

        /// <summary>
        /// Hides or shows every layered screen without changing its Enabled flag. On re-enable,
        /// only screens still marked Enabled come back, so screens disabled by overlay or exclusive
        /// rules stay hidden. Detached screens go through Enable and Disable instead, which does
        /// change their flag.
        /// </summary>
        public void SetGlobalUIEnabled(bool enabled)
        {
            _globalUIEnabled = enabled;

            foreach (List<UIScreenLoader> stack in _screenStack)
            {
                foreach (UIScreenLoader screen in stack)
                {
                    if (!enabled)
                    {
                        screen.HideScreen();
                    }
                    else if (screen.Enabled)
                    {
                        screen.ShowScreen();
                    }
                }
            }
            SetEnableDetached(enabled);
        }

        /// <summary>
        /// Searches from the top layer down, and from the end of each layer, so the most recent
        /// entry is the one removed. An emptied layer is removed. If the layer is the top one and
        /// still has screens, they are all re-enabled. The loader is then also removed from the
        /// detached list, and input blocking is rechecked.
        /// </summary>
        private void RemoveFromStack(UIScreenLoader screenLoader)
        {
            bool found = false;
            int i = -1;
            int j = -1;

            i = _screenStack.Count - 1;
            for (; i >= 0; i--)
            {
                j = _screenStack[i].Count - 1;
                for (; j >= 0; j--)
                {
                    if (_screenStack[i][j] == screenLoader)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    break;
                }
            }

            // When found is set, i and j point at the match, so RemoveAt stays in range.
            if (found && i >= 0 && j >= 0)
            {
                _screenStack[i].RemoveAt(j);
                if (_screenStack[i].Count == 0)
                {
                    // When the base layer at index 0 empties, RemoveStack does nothing, so an
                    // empty base layer remains.
                    RemoveStack(i);
                }
                else if (i == _screenStack.Count - 1)
                {
                    EnableStack(i);
                }
            }

            _detached.Remove(screenLoader);
            CheckBlockPlayerInputInStack();
        }

        /// <summary>
        /// Ignores index 0 and out-of-range indices, so the base layer is never removed. Removing
        /// the top layer re-enables the one beneath it, which is how closing an exclusive screen
        /// restores what it covered.
        /// </summary>
        private void RemoveStack(int index)
        {
            if (_screenStack.Count <= index || index <= 0)
            {
                return;
            }
            _screenStack.RemoveAt(index);

            // if this was the last stack remaining, add an empty one
            if (_screenStack.Count == 0)
            {
                _screenStack.Add(new List<UIScreenLoader>());
            }

            // True only when the removed layer was the top one.
            if (index >= _screenStack.Count)
            {
                EnableStack(_screenStack.Count - 1);
            }
        }

        /// <summary>
        /// Enables each screen in the layer, newest first, which also calls each data definition's
        /// Enable hook. Screens that an overlay rule had disabled come back too.
        /// </summary>
        private void EnableStack(int index)
        {
            if (_screenStack.Count <= index || index < 0)
            {
                return;
            }

            for (int j = _screenStack[index].Count - 1; j >= 0; j--)
            {
                _screenStack[index][j].EnableScreen();
            }
        }

        private void DisableStack(int index)
        {
            if (_screenStack.Count <= index || index < 0)
            {
                return;
            }

            foreach (UIScreenLoader screen in _screenStack[index])
            {
                screen.DisableScreen();
            }
        }

        private void SetEnableDetached(bool enabled)
        {
            foreach (UIScreenLoader loader in _detached)
            {
                if (enabled)
                {
                    loader.EnableScreen();
                }
                else
                {
                    loader.DisableScreen();
                }
            }
        }

        /// <summary>
        /// In the top layer, every screen below the newest whose overlay policy is Disallow is
        /// disabled, so it does not stay visible under another screen. The newest screen is never
        /// disabled here. Afterwards, detached visibility and input blocking are recomputed. The
        /// optional parameter lets this method serve directly as an OnLoaded or OnClosed handler.
        /// </summary>
        private void RefreshStackOverlay(UIScreenLoader loader = null)
        {
            for (int i = _screenStack.Last().Count - 2; i >= 0; i--)
            {
                UIScreenLoader screen = _screenStack.Last()[i];
                UIOverlayPolicy overlayPolicy = screen.Definition.overlayPolicy;
                if (overlayPolicy == UIOverlayPolicy.Disallow)
                {
                    screen.DisableScreen();
                }
            }

            RefreshDetachedStack();
        }

        /// <summary>
        /// Detached screens are disabled while any enabled screen in the top layer uses
        /// ExclusiveInclDetached, and enabled otherwise.
        /// </summary>
        private void RefreshDetachedStack()
        {
            bool foundExclusive = false;
            for (int i = _screenStack.Last().Count - 1; i >= 0; i--)
            {
                if (_screenStack.Last()[i].Enabled && _screenStack.Last()[i].Definition.spawnPolicy == UISpawnPolicy.ExclusiveInclDetached)
                {
                    foundExclusive = true;
                    break;
                }
            }

            SetEnableDetached(!foundExclusive);
            CheckBlockPlayerInputInStack();
        }

        public void SetSideNotificationManager(UISideNotificationManager sideNotificationManager)
        {
            _sideNotificationManager = sideNotificationManager;
        }

        public void OpenSideNotification(ClientItemAccessor itemDefinition, int quantity)
        {
            if (_sideNotificationManager == null)
            {
                return;
            }
            _sideNotificationManager.AddLootNotification(itemDefinition, quantity);                                
        }

        public void SetGameplayNotificationManager(GameplayNotificationManager gameplayNotificationManager)
        {
            _gameplayNotificationManager = gameplayNotificationManager;
        }

        public void OpenGameplayNotification(string typeID, string message)
        {
            if (_gameplayNotificationManager == null)
            {
                return;
            }
            _gameplayNotificationManager.AddNotification(typeID, message);
        }

        /// <summary>
        /// Offers the back press to the top layer's views from newest to oldest, and the first view
        /// that returns true consumes it. Loaders without a view yet are skipped.
        /// </summary>
        private void OnBackButtonPressed()
        {
            for (int i = _screenStack.Last().Count - 1; i >= 0; i--)
            {
                if (_screenStack.Last()[i].ScreenView != null)
                {
                    bool success = _screenStack.Last()[i].ScreenView.OnBackPressed();

                    if (success)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The flag turns on when any top-layer screen's definition blocks input, whatever its
        /// Enabled state. It also turns on when a detached screen that blocks input has a view
        /// reporting itself open.
        /// </summary>
        private void CheckBlockPlayerInputInStack()
        {
            bool blockPlayerInput = false;

            foreach (UIScreenLoader screen in _screenStack.Last())
            {
                if (screen.Definition.blockPlayerInput)
                {
                    blockPlayerInput = true;
                    break;
                }
            }

            foreach (UIScreenLoader loader in _detached)
            {
                if (loader.ScreenView.IsOpen && loader.Definition.blockPlayerInput)
                {
                    blockPlayerInput = true;
                    break;
                }
            }

            _uiStatusMediator.SetIsPlayerInputBlocked(blockPlayerInput);
        }

        #region loading screen
        UIScreenDefinition _loadingScreenDefinition;
        private UIScreenLoader _loadingScreenLoader;
        private LoadingScreenData _loadingScreenData;

        /// <summary>
        /// Loads the loading screen through the normal queue with sort order 9999, so it draws
        /// above screens that take their layer's count. An extra handler enables it once it has
        /// loaded.
        /// </summary>
        public void SetupLoadingScreen(UIScreenDefinition screenDefinition)
        {
            _loadingScreenDefinition = screenDefinition;
            _loadingScreenData = new LoadingScreenData();
            _loadingScreenData.ZOrderOverride = 9999;
            _loadingScreenLoader = LoadScreen(_loadingScreenDefinition, _loadingScreenData);
            _loadingScreenLoader.OnLoaded += (screenLoader) =>
            {
                screenLoader.EnableScreen();
            };
        }

        /// <summary>
        /// This and the two methods after it do nothing until SetupLoadingScreen has created
        /// _loadingScreenData.
        /// </summary>
        public void ShowLoadingScreen(int workTotal)
        {
            if (_loadingScreenData == null)
            {
                return;
            }
            _loadingScreenData.Show(workTotal);
        }

        public void SetLoadingScreenProgress(int workDone)
        {
            if (_loadingScreenData == null)
            {
                return;
            }
            _loadingScreenData.NotifyWorkProgress(workDone);
        }

        public void HideLoadingScreen()
        {
            if (_loadingScreenData == null)
            {
                return;
            }
            _loadingScreenData.Hide();
        }

        #endregion
    }
}
