/*
 * Loads the error-message config asset asynchronously and turns craft results into localized
 * messages. InitAsync must finish before Config or GetCraftResultErrorMessage is used. CleanUp
 * hands the same config back to the loader that produced it, so it needs InitAsync to have run
 * first.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Crafting.Workers;
using Moonfrost.Data.DataLoading;
using UnityEngine;
using UnityEngine.Localization;

namespace Moonfrost.UI
{
    public class UIErrorManager
    {
        private const string kErrorConfigPath = "Moonfrost/UI/ErrorMessageConfig";
        private UIErrorMessageConfig _config;
        private SimpleConfigSODataLoader<UIErrorMessageConfig> _configLoader;

        public UIErrorMessageConfig Config => _config;

        public async UniTask InitAsync()
        {
            _configLoader = new SimpleConfigSODataLoader<UIErrorMessageConfig>();
            _config = await _configLoader.GetAsync(kErrorConfigPath);
        }

        public void CleanUp()
        {
            _configLoader.Release(_config);
        }

        /// <summary>
        /// Scans the entries in order and returns the localized text of the first one whose result
        /// matches. It resolves to null when no entry matches, so callers need their own fallback.
        /// </summary>
        public async UniTask<string> GetCraftResultErrorMessage(CraftResultEnum craftResult)
        {
            foreach (UIErrorMessageConfig.UICraftResultMessage message in _config.CraftResultMessages)
            {
                if (message.CraftResult == craftResult)
                {
                    return await message.Message.GetLocalizedStringAsync().ToUniTask();
                }
            }
            return null;
        }
    }
}
