/*
 * Checks at scene start whether the map scene has no active service locator and, if so, marks the
 * load as standalone and additively loads the scene at build index 2.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Moonfrost.WorldMap
{
    [RequireComponent(typeof(Map))]
    public class MapSceneLoader : MonoBehaviour
    {
        public enum EnumSceneLoadContext
        {
            None,
            LoadedInStandalone
        }

        /// <summary>
        /// Static so other code can read how the most recent map scene was loaded; it stays None
        /// unless the standalone branch runs.
        /// </summary>
        public static EnumSceneLoadContext LatestMapLoadContext = EnumSceneLoadContext.None;

        [SerializeField] private int _seed;
        [SerializeField] private Moonfrost.UI.UIScreenDefinition _loginScreen;

        private void Start()
        {
            StartAsync();
        }

        private void StartAsync()
        {
            // With no active service locator the scene was opened on its own; in that case nothing
            // else runs after the extra scene is requested.
            if (Moonfrost.Services.ServiceLocator.Active == null)
            {
                LatestMapLoadContext = EnumSceneLoadContext.LoadedInStandalone;

                SceneManager.LoadScene(2, LoadSceneMode.Additive);

                Debug.Log("[Map] Start Map Standalone Mode - Adding Game to Play in Map");
                return;
            }
        }
    }
}
