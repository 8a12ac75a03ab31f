using UnityEngine;

namespace Moonfrost.Behaviour
{
    /// <summary>The object that modules and conditions act for.</summary>
    public interface IModuleOwner
    {
        GameObject gameObject { get; }
    }
}
