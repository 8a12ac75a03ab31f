/*
 * Loads ScriptableObject configs by Addressables address. Each call is forwarded to a
 * SimpleDataLoader, which reads the loaded ScriptableObject as TConfig through a
 * ScriptableObjectFormatLoader. The same AddressablesResourceLoader instance backs both the inner
 * loader and Release, so a config is released through the loader that loaded it.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Data.FormatLoaders;
using Moonfrost.Data.ResourceLoading;
using System;
using UnityEngine;

namespace Moonfrost.Data.DataLoading
{
    public class SimpleConfigSODataLoader<TConfig> : IDataLoader<TConfig, string> where TConfig : ScriptableObject
    {
        private ScriptableObjectFormatLoader<TConfig> _formatLoader;
        private AddressablesResourceLoader<string, ScriptableObject> _resourceLoader;

        private SimpleDataLoader<TConfig, string, ScriptableObject> _loader;

        public SimpleConfigSODataLoader()
        {
            _formatLoader = new ScriptableObjectFormatLoader<TConfig>();
            _resourceLoader = new AddressablesResourceLoader<string, ScriptableObject>();

            _loader = new SimpleDataLoader<TConfig, string, ScriptableObject>(_formatLoader, _resourceLoader);
        }

        public TConfig Get(string configAddress)
        {
            return _loader.Get(configAddress);
        }

        public UniTask<TConfig> GetAsync(string configAddress)
        {
            return _loader.GetAsync(configAddress);
        }

        public TConfig[] GetRange(string[] configAddressArray)
        {
            return _loader.GetRange(configAddressArray);
        }

        public UniTask<TConfig[]> GetRangeAsync(string[] configAddressArray, Action<TConfig> configLoadCallback = null)
        {
            return _loader.GetRangeAsync(configAddressArray, configLoadCallback);
        }

        /// <summary>
        /// Passes the config itself to the resource loader as the resource to release; because
        /// TConfig is a ScriptableObject, it matches the loader's resource type.
        /// </summary>
        public void Release(TConfig config)
        {
            _resourceLoader.ReleaseResource(config);
        }
    }
}
