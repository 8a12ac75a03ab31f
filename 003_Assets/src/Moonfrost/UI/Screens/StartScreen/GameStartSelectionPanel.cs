/*
 * Turns the two start buttons into events, one for playing offline and one for going to account
 * creation, so the owning screen decides what each does.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.Screens.StartScreen
{
    public class GameStartSelectionPanel : MonoBehaviour
    {
        [SerializeField] private Button _startGameBtn;
        [SerializeField] private Button _createAccountBtn;

        public event Action StartGameOffline;
        public event Action CreateAccountSelected;

        public void OnStartGamePressed()
        {
            StartGameOffline?.Invoke();
        }

        public void OnCreateAccountPressed()
        {
            CreateAccountSelected?.Invoke();
        }
    }
}
