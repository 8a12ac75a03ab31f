// Stand-in for UnityEngine.ResourceManagement (Addressables package): ResourceManager, resource locations, InvalidKeyException.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement
{
    public class ResourceManager
    {
        /// <summary>
        /// releasedDependenciesOnFailure is ignored: when a handle fails, the handles are left as
        /// they are. The package releases them when this flag is true.
        /// </summary>
        public AsyncOperationHandle<IList<AsyncOperationHandle>> CreateGenericGroupOperation(List<AsyncOperationHandle> operations, bool releasedDependenciesOnFailure = false)
        {
            var group = new ResourceOperation();
            var handles = new List<AsyncOperationHandle>(operations);
            int pending = handles.Count;
            Action oneDone = () =>
            {
                if (--pending == 0)
                {
                    Exception failure = handles.Select(h => h.OperationException).FirstOrDefault(e => e != null);
                    group.Finish(handles, failure);
                }
            };
            if (pending == 0)
            {
                group.Finish(handles, null);
            }
            foreach (AsyncOperationHandle handle in handles)
            {
                handle.Operation.OnDone(oneDone);
            }
            return new AsyncOperationHandle<IList<AsyncOperationHandle>>(group);
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string InternalId { get; }

        string PrimaryKey { get; }

        Type ResourceType { get; }
    }

    public class ResourceLocationBase : IResourceLocation
    {
        public ResourceLocationBase(string primaryKey, string internalId, Type resourceType)
        {
            PrimaryKey = primaryKey;
            InternalId = internalId;
            ResourceType = resourceType;
        }

        public string InternalId { get; }

        public string PrimaryKey { get; }

        public Type ResourceType { get; }

        public override string ToString() => PrimaryKey;
    }
}

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type, string reason = null)
            : base($"No asset found for key '{key}' of type {type?.Name}{(reason == null ? "" : ": " + reason)}")
        {
            Key = key;
            Type = type;
        }

        public object Key { get; }

        public Type Type { get; }
    }
}
