// Stand-in for UnityDebugSheet.Runtime.Core.Scripts.DebugSheet: a stack of pages kept in memory (no drawing).
using System.Collections.Generic;
using UnityEngine;

namespace UnityDebugSheet.Runtime.Core.Scripts
{
    public class DebugSheet : MonoBehaviour
    {
        private static DebugSheet s_instance;

        private readonly List<DefaultDebugPageBase> _pages = new List<DefaultDebugPageBase>();

        /// <summary>The sheet in the scene (for the console player's sheet/press).</summary>
        public static DebugSheet Instance => s_instance != null ? s_instance : (s_instance = FindObjectOfType<DebugSheet>());

        /// <summary>The page on top of the stack, or null before the initial page exists.</summary>
        public DefaultDebugPageBase CurrentPage => _pages.Count > 0 ? _pages[_pages.Count - 1] : null;

        public IReadOnlyList<DefaultDebugPageBase> Pages => _pages;

        /// <summary>
        /// useCache is ignored here and nothing is cached, unlike the library, which caches the
        /// sheet found for each transform when useCache is true.
        /// </summary>
        public static DebugSheet Of(Transform transform, bool useCache = false)
        {
            var sheet = transform != null ? transform.GetComponentInParent<DebugSheet>() : null;
            return sheet != null ? sheet : Instance;
        }

        private void Awake()
        {
            s_instance = this;
        }

        private void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        public DefaultDebugPageBase GetOrCreateInitialPage()
        {
            if (_pages.Count > 0)
            {
                return _pages[0];
            }
            return PushPage<DebugPage>();
        }

        public TPage PushPage<TPage>() where TPage : DefaultDebugPageBase
        {
            var pageObject = new GameObject(typeof(TPage).Name);
            pageObject.transform.SetParent(transform, false);
            var page = pageObject.AddComponent<TPage>();
            _pages.Add(page);
            Observe(page.Initialize(), page, "Initialize");
            return page;
        }

        public void PopPage(bool animated, int popCount = 1)
        {
            for (int i = 0; i < popCount && _pages.Count > 1; i++)
            {
                var page = _pages[_pages.Count - 1];
                _pages.RemoveAt(_pages.Count - 1);
                Observe(page.Cleanup(), page, "Cleanup");
                Destroy(page.gameObject);
            }
        }

        private static void Observe(System.Threading.Tasks.Task task, DefaultDebugPageBase page, string step)
        {
            task?.ContinueWith(t => Debug.LogError($"Debug page {page.PageTitle} {step} failed: {t.Exception?.GetBaseException()}"),
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
