/*
 * Holds one "player input blocked" flag. It raises OnUIBlockPlayerInput only when the value
 * actually changes, so repeated sets with the same value stay silent.
 */
using System;

namespace Moonfrost.UI
{
    public class UIStatusMediator : IUIStatusProvider
    {
        private bool _isPlayerInputBlocked;

        public event Action<bool> OnUIBlockPlayerInput;

        public bool IsPlayerInputBlocked => _isPlayerInputBlocked;

        public void SetIsPlayerInputBlocked(bool value)
        {
            if (value == _isPlayerInputBlocked)
            {
                return;
            }

            _isPlayerInputBlocked = value;
            OnUIBlockPlayerInput?.Invoke(_isPlayerInputBlocked);
        }
    }
}
