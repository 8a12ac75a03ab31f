/*
 * Manages one screen's lifetime. It loads the screen prefab through Addressables, instantiates it
 * as an object kept across scene loads, initializes its UIScreenView and applies the sort order
 * UIManager set before Load. ShowScreen and HideScreen change only the GameObject's active state.
 * EnableScreen and DisableScreen also update Enabled and call the data definition's hooks.
 * OnLoaded and OnClosed are delegates that UIManager subscribes to, and a close requested while
 * loading is deferred until the load finishes.
 */
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.Data.FormatLoaders;
using Moonfrost.Data.ResourceLoading;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.UI
{
    public class UIScreenLoader
    {
        private GameObject _assetInstance;

        /// <summary>
        /// Must be set before Load, which copies it onto the screen's Canvas.
        /// </summary>
        public int sortOrder;

        private GameObject _screenInstance;
        public GameObject ScreenInstance => _screenInstance;

        private UIScreenView _screenView;
        public UIScreenView ScreenView => _screenView;

        private UIScreenDefinition _definition;
        public UIScreenDefinition Definition => _definition;

        private UIDataDefinition _dataDefinition;
        private UIManager _uiManger;
        public UIManager UIManager => _uiManger;

        public UIDataDefinition DataDefinition => _dataDefinition;

        /// <summary>
        /// These are plain delegate fields rather than events, so any holder can invoke them or
        /// overwrite them.
        /// </summary>
        public Action<UIScreenLoader> OnLoaded;
        public Action<UIScreenLoader> OnClosed;

        /// <summary>
        /// Starts true, so a freshly loaded screen counts as enabled without a call to
        /// EnableScreen.
        /// </summary>
        private bool _enabled = true;
        public bool Enabled => _enabled;

        private bool _isLoading = false;
        private bool _shouldClose = false;

        private SimpleDataLoader<GameObject, AssetReferenceGameObject, GameObject> _gameObjectLoader;

        public UIScreenLoader(UIManager uiManager, UIScreenDefinition definition, UIDataDefinition dataDefinition = null)
        {
            AddressablesResourceLoader<AssetReferenceGameObject, GameObject> addressables = new();
            GameObjectFormatLoader<GameObject> gameObjectFormatLoader = new();
            _gameObjectLoader = new(gameObjectFormatLoader, addressables);
            _uiManger = uiManager;
            _definition = definition;
            _dataDefinition = dataDefinition;
        }

        /// <summary>
        /// The view is initialized and the Canvas sort order is set before OnLoaded fires, so
        /// UIManager's handlers see a ready screen. The prefab's root must carry a Canvas, or
        /// setting sortingOrder throws. _isLoading is cleared only after OnLoaded, so an Unload
        /// called from a handler is deferred as well.
        /// </summary>
        public async UniTask Load()
        {
            _isLoading = true;
            _assetInstance = await _gameObjectLoader.GetAsync(_definition.uiPrefab);
            _screenInstance = GameObject.Instantiate(_assetInstance);
            GameObject.DontDestroyOnLoad(_screenInstance);
            _screenView = ScreenInstance.GetComponent<UIScreenView>();

            if (_screenView != null)
            {
                _screenView.Initialize(this);
            }

            ScreenInstance.GetComponent<Canvas>().sortingOrder = sortOrder;

            OnLoaded?.Invoke(this);
            _isLoading = false;

            // Carries out a close that was requested while the screen was loading.
            if (_shouldClose)
            {
                _shouldClose = false;
                Unload();
            }
        }

        /// <summary>
        /// While loading, it only records the request. With a view, closing is handed to the view.
        /// Without one, OnClosed fires and the instance is destroyed here. Either way the loader
        /// drops its references, so later Show or Hide calls do nothing.
        /// </summary>
        public void Unload()
        {
            if (_isLoading) 
            {
                _shouldClose = true;
                return;
            }

            if (_screenView != null)
            {
                _screenView.Close();
            }
            else
            {
                OnClosed?.Invoke(this);
                GameObject.Destroy(_screenInstance);
            }

            _screenInstance = null;
            _assetInstance = null;
        }

        /// <summary>
        /// Changes visibility only. Enabled and the data hooks are left as they are, which lets
        /// UIManager's global toggle bring back exactly the screens that were enabled.
        /// </summary>
        public void ShowScreen()
        {
            ScreenInstance?.SetActive(true);
        }

        public void HideScreen()
        {
            ScreenInstance?.SetActive(false);
        }

        /// <summary>
        /// Before Load or after Unload the instance is null. Then only the flag and the data hook
        /// change, and the hook receives null.
        /// </summary>
        public void EnableScreen()
        {
            _enabled = true;
            ScreenInstance?.SetActive(true);
            _dataDefinition?.Enable(ScreenInstance);
        }

        public void DisableScreen()
        {
            _enabled = false;
            ScreenInstance?.SetActive(false);
            _dataDefinition?.Disable(ScreenInstance);
        }
    }
}
