/*
 * Defines a decorations category asset made from the editor menu, holding a localized display name
 * and an addressable thumbnail texture reference, both exposed read-only.
 */
using MFAttributes;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;

namespace Moonfrost.Tags
{
    [CreateAssetMenu(fileName = "DecorationsCategory_", menuName = "Moonfrost/Tags/Decorations Category")]
    [StaticDataGroup(NameOfDataGroup, true, NameColumn)]
    public class DecorationsCategoryTag : Tag
    {
        /// <summary>
        /// The prefix ends in a slash so an asset name can be appended directly.
        /// </summary>
        public const string DATA_PATH = "Moonfrost/" + NameOfDataGroup + "/";

        [SerializeField]
        private LocalizedString _categoryName;
        public LocalizedString CategoryName => _categoryName;

        [SerializeField]
        private AssetReferenceT<Texture2D> _thumbnail;
        public AssetReferenceT<Texture2D> Thumbnail => _thumbnail;
    }
}
