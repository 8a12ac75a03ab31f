/*
 * Data asset describing one decorations category, created from the Assets menu and registered
 * under DATA_GROUP. It exposes a read-only id, sort order, display name and addressable thumbnail
 * reference over its serialized fields.
 */
using Moonfrost.Data;
using MFAttributes;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "DecorationsCategory", menuName = "Moonfrost/Decorations Category")]
    [StaticDataGroup(DATA_GROUP, true, null)]
    public class DecorationsCategory : ScriptableObject, IIdentifiable<string>, IOrderable
    {
        public const string DATA_GROUP = "DecorationsCategory";

        public string Id => _id;
        public int OrderIndex => _orderIndex;
        public string CategoryName => _categoryName;
        /// <summary>
        /// A reference only; the texture is loaded through Addressables before use.
        /// </summary>
        public AssetReferenceT<Texture2D> Thumbnail => _thumbnail;

        [SerializeField] private string _id;
        [SerializeField] private int _orderIndex;
        [SerializeField] private string _categoryName;
        [SerializeField] private AssetReferenceT<Texture2D> _thumbnail;
    }
}
