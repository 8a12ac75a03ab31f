/*
 * Service that loads the scene configuration asset once at initialization and exposes it to other
 * services until Destroy releases it through the same loader.
 */
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.Data;
using Moonfrost.Data.DataLoading;
using Moonfrost.SceneManagement.Data;
using Moonfrost.Services;
using Moonfrost.UI;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace Moonfrost.SceneManagement
{
    public class SceneManagerService : IGameService
    {
        private const string kSceneConfigPath = "Moonfrost/SceneConfig";
        SimpleConfigSODataLoader<SceneConfig> m_configLoader = null;
        SceneConfig m_sceneConfig = null;

        public string Name => "SceneManager";
        public SceneConfig SceneConfig => m_sceneConfig;

        public void Initialize(Action<bool> callback)
        {
            m_configLoader = new SimpleConfigSODataLoader<SceneConfig>();
            m_sceneConfig = m_configLoader.Get(kSceneConfigPath);
            // Success is reported unconditionally, even if the loader returned no asset.
            callback?.Invoke(true);
        }

        public void Destroy()
        {
            // Requires Initialize to have run, since the loader is only created there.
            m_configLoader.Release(m_sceneConfig);
        }
    }
}
