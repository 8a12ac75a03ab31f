/*
 * Game service that loads the debug sheet canvas prefab through Addressables, instantiates it, and
 * fills its initial page with link buttons to each debugging page. Initialize only starts the
 * async work. The callback receives true after the canvas is built and made visible, so callers
 * must wait for it before using the sheet. Destroy releases the loaded prefab through the same
 * resource loader, so it needs a load that has finished; before that, _resourceLoader is still
 * null.
 */
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.Data.FormatLoaders;
using Moonfrost.Data.ResourceLoading;
using Moonfrost.Debugging.Items;
using Moonfrost.Services;
using UnityDebugSheet.Runtime.Core.Scripts;
using UnityEngine;

namespace Moonfrost.Debugging
{
    public class DebuggingMenuService : IGameService
    {
        public string Name => kName;

        private const string kName = "DebuggingMenu";

        /// <summary>
        /// Addressables key of the canvas prefab, passed to the asset loader in
        /// LoadDebugSheetCanvas.
        /// </summary>
        private const string kPrefabPath = "Moonfrost/Debug/DebugSheetCanvas";
        /// <summary>
        /// The loaded prefab asset, not the instance. It is kept so Destroy can release it.
        /// </summary>
        private GameObject _debugSheetCanvasAsset;

        private AddressablesResourceLoader<string, GameObject> _resourceLoader;
        private SimpleDataLoader<GameObject, string, GameObject> _assetLoader;

        private DebugSheet _debugSheet;

        public void Initialize(Action<bool> callback)
        {
            InitializeAsync(callback).Forget();
        }

        public void Destroy()
        {
            _resourceLoader.ReleaseResource(_debugSheetCanvasAsset);
        }

        private async UniTaskVoid InitializeAsync(Action<bool> callback)
        {
            await LoadDebugSheetCanvas();

            // The canvas is hidden at alpha 0 while the page links are added. After a one-frame
            // yield it is shown at alpha 1.
            var canvasGroup = _debugSheet.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;

            // The cast requires the initial page to be a DefaultDebugPageBase. Any other page type
            // throws InvalidCastException here.
            var page = (DefaultDebugPageBase)_debugSheet.GetOrCreateInitialPage();

            // Each call adds a button on the root page that opens the given page type. The buttons
            // are added in this order.
            page.AddPageLinkButton<CropsDebuggingPage>("Crops");
            page.AddPageLinkButton<CraftingDebuggingPage>("Crafting");
            page.AddPageLinkButton<ItemsDebuggingPage>("Items");
            page.AddPageLinkButton<BuildModeDebuggingPage>("Build Mode");
            page.AddPageLinkButton<GoalsDebuggingPage>("Goals");
            page.AddPageLinkButton<SoundDebuggingPage>("Sound");
            page.AddPageLinkButton<UIDebuggingPage>("UI");
            page.AddPageLinkButton<LootDebuggingPage>("Loot");
            page.AddPageLinkButton<TargetingDebuggingPage>("Targeting");
            page.AddPageLinkButton<DialogueDebuggingPage>("Dialogue");
            page.AddPageLinkButton<WorldTimeDebuggingPage>("World Time");
            page.AddPageLinkButton<WeatherDebuggingPage>("Weather");
            page.AddPageLinkButton<EventDebuggingPage>("Event");
            page.AddPageLinkButton<SaveDebuggingPage>("Save");

            await UniTask.Yield();
            canvasGroup.alpha = 1f;

            // Reports success only after the canvas is visible. A failed load throws before this
            // line, so the callback is not invoked.
            callback.Invoke(true);
        }

        private async UniTask LoadDebugSheetCanvas()
        {
            _resourceLoader = new AddressablesResourceLoader<string, GameObject>();
            // The asset loader reads GameObjects through a GameObject format loader on top of the
            // Addressables resource loader created just above.
            _assetLoader = new SimpleDataLoader<GameObject, string, GameObject>(new GameObjectFormatLoader<GameObject>(), _resourceLoader);
            _debugSheetCanvasAsset = await _assetLoader.GetAsync(kPrefabPath);

            // Instantiate makes a scene copy of the prefab, and the copy's DebugSheet component is
            // the one the menu uses.
            var assetInstance = GameObject.Instantiate(_debugSheetCanvasAsset);
            _debugSheet = assetInstance.GetComponent<DebugSheet>();
        }
    }
}
