/*
 * Awaitable step that creates and registers services.
 */
using Cysharp.Threading.Tasks;

namespace Moonfrost.Services
{
    public interface IInstaller
    {
        UniTask InstallServices();
    }
}
