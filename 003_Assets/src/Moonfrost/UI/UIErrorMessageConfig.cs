/*
 * Inspector-authored asset that maps craft results to localized messages and also holds a separate
 * insufficient-resources message. Its create-menu path and UIErrorManager's load key are the same
 * string.
 */
using Moonfrost.Crafting.Workers;
using UnityEngine;
using UnityEngine.Localization;

namespace Moonfrost.UI
{
    [CreateAssetMenu(fileName = "UIErrorMessageConfig", menuName = "Moonfrost/UI/ErrorMessageConfig")]
    public class UIErrorMessageConfig : ScriptableObject
    {
        [SerializeField]
        private UICraftResultMessage[] _craftResultMessages;
        [SerializeField]
        private LocalizedString _insufficientResourcesMessage;

        public UICraftResultMessage[] CraftResultMessages => _craftResultMessages;
        public LocalizedString InsufficientResourcesMessage => _insufficientResourcesMessage;

        /// <summary>
        /// Marked serializable so the array shows and saves in the Inspector. Two entries may share
        /// a CraftResult, and UIErrorManager then uses the first.
        /// </summary>
        [System.Serializable]
        public class UICraftResultMessage
        {
            [SerializeField]
            private CraftResultEnum _craftResult;
            [SerializeField]
            private LocalizedString _message;

            public CraftResultEnum CraftResult => _craftResult;
            public LocalizedString Message => _message;
        }
    }
}
