/*
 * Locator-managed service contract; Name defaults to the runtime type's name.
 */
using System;

namespace Moonfrost.Services
{
    public interface IGameService
    {
        string Name => GetType().Name;

        void Initialize(Action<bool> callback);

        void Destroy();
    }
}
