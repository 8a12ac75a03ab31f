/*
 * Exposes whether player input is blocked, and an event that passes a bool.
 */
using System;

namespace Moonfrost.UI
{
    public interface IUIStatusProvider
    {
        bool IsPlayerInputBlocked { get; }

        event Action<bool> OnUIBlockPlayerInput;
    }
}
