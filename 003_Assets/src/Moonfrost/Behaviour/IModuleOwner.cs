using Moonfrost.Tags;
using UnityEngine;

namespace Moonfrost.Behaviour
{
    /// <summary>The object that modules and conditions act for; tag conditions read its tags.</summary>
    public interface IModuleOwner : ITagContainer
    {
        /// <summary>
        /// Matches the member every Unity component already has.
        /// </summary>
        GameObject gameObject { get; }
    }
}
