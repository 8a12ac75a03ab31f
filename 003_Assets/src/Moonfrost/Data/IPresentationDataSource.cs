using UnityEngine;
using UnityEngine.Localization;

namespace Moonfrost.Data
{
    /// <summary>Static data shown to the player in an info panel: name, description and thumbnail.</summary>
    public interface IPresentationDataSource
    {
        /// <summary>
        /// LocalizedString resolves against the active locale, so the displayed text follows that
        /// locale.
        /// </summary>
        LocalizedString Name { get; }
        LocalizedString Description { get; }
        Sprite Thumbnail { get; }
    }
}
