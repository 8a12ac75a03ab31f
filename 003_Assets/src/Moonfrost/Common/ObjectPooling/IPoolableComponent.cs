/*
 * A component's object-pool settings (whether to pool it and its capacities) plus a cleanup hook.
 */
namespace Moonfrost.Common.ObjectPooling
{
    public interface IPoolableComponent
    {
        bool UseObjectPool { get; }

        int PoolStartingCapacity { get; }

        int PoolMaxCapacity { get; }

        void CleanUp();
    }
}
