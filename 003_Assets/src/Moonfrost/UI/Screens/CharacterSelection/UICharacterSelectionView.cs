/*
 * Character pick screen that blurs the background while open and highlights the button whose name
 * matches the chosen character. The choice starts as the profile's current avatar;
 * OnCharacterSelected changes only that local choice and the highlight. The profile is written
 * only on confirm, after which the gameplay service manager loads the character and the screen
 * closes.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.Screens.CharacterSelection
{
    public class UICharacterSelectionView : UIScreenView
    {
        [SerializeField]
        private Button _confirmButton;
        [SerializeField]
        private UICharacterButton[] _characterButtons;

        /// <summary>
        /// Pending choice; it may be null or empty, which keeps confirm disabled.
        /// </summary>
        private string _characterName;
        private UIBlurUtility _blurUtility;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);

            // Enable blur.
            _blurUtility = new UIBlurUtility();
            _blurUtility.SetBlur(true);

            PlayerProfile playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
            _characterName = playerProfile.AvatarId;
            SetSelectedCharacterButton();
        }

        public override void Close()
        {
            _blurUtility.SetBlur(false);
            base.Close();
        }

        public void OnCharacterSelected(string characterName)
        {
            _characterName = characterName;
            SetSelectedCharacterButton();
        }

        // hook event call with confirm button
        public void OnCharacterConfirm()
        {
            // Disabled before the async load so further presses can't start another load; it isn't
            // re-enabled because the screen closes when loading ends.
            _confirmButton.interactable = false;
            LoadCharacter().Forget();
        }

        private async UniTaskVoid LoadCharacter()
        {
            PlayerProfile playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
            playerProfile.AvatarId = _characterName;

            GameplayServiceManager gameplayService = ServiceLocator.Active.Get<GameplayServiceManager>();
            await gameplayService.LoadCharacter();
            Close();
        }

        private void SetSelectedCharacterButton()
        {
            foreach (UICharacterButton button in _characterButtons)
            {
                // Exact string match; if no button matches, none is highlighted.
                button.SetSelected(button.CharacterName == _characterName);
            }

            // Confirm is allowed only once a non-empty name is chosen.
            _confirmButton.interactable = !string.IsNullOrEmpty(_characterName);
        }
    }
}
