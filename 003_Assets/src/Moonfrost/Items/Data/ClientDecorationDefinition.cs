/*
 * Extends decoration item data with category, material and size tag ids plus an optional audio
 * config override, all stored as string ids. Apply copies these ids from a variation, and Unfold
 * then loads the matching tag assets through the static loaders into the read-only tag properties.
 * Only members marked JsonProperty reach JSON, so the resolved tags never do. After Apply, Unfold
 * has to run again for the tag properties to reflect the new ids.
 */
using System;
using MFAttributes;
using CALVAREN.Items.Data;
using Moonfrost.Serialization;
using Moonfrost.Tags;
using Moonfrost.Tags.Data;
using Newtonsoft.Json;
using UnityEngine;
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;
using Moonfrost.Audio.Data;

namespace Moonfrost.Items.Data
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ClientDecorationDefinition : DecorationDefinition, ICustomItemProperty
    {
        [JsonProperty]
        [SerializeField]
        [StaticDataId(typeof(DecorationsCategoryTag))]
        private string _decorationsCategoryTag;
        [JsonProperty]
        [SerializeField]
        [StaticDataId(typeof(ItemMaterialTag))]
        private string _materialTag;
        [JsonProperty]
        [SerializeField]
        [StaticDataId(typeof(ItemSizeTag))]
        private string _sizeTag;
        [JsonProperty]
        [SerializeField]
        [StaticDataId(typeof(AudioSFXConfigBase))]
        [Tooltip("If this is set it will override the default audio config based on material")]
        private string _audioSfxConfigOverride;

        /// <summary>
        /// The category and size loaders share the same path, template and label; only the material
        /// loader reads from a separate folder.
        /// </summary>
        public static TagSODataLoader s_decorationTagLoader = new TagSODataLoader("Moonfrost/Moonfrost.Tag/", "{0}_Tag", "Tag");
        public static TagSODataLoader s_materialTagLoader = new TagSODataLoader("Moonfrost/Moonfrost.ItemMaterialTag/", "{0}_Tag", "Tag");
        public static TagSODataLoader s_sizeTagLoader = new TagSODataLoader("Moonfrost/Moonfrost.Tag/", "{0}_Tag", "Tag");

        public DecorationsCategoryTag DecorationsCategory { get; private set; }
        public ItemMaterialTag MaterialTag { get; private set; }
        public ItemSizeTag SizeTag { get; private set; }

        public string AudioSfxConfigOverride => _audioSfxConfigOverride;


        /// <summary>
        /// The variation must be a ClientDecorationDefinition; with any other type the cast yields
        /// null and the first field read throws.
        /// </summary>
        public override void Apply(ICustomItemProperty variation)
        {
            base.Apply(variation);
            ClientDecorationDefinition decoration = variation as ClientDecorationDefinition;
            _decorationsCategoryTag = decoration._decorationsCategoryTag;
            _materialTag = decoration._materialTag;
            _sizeTag = decoration._sizeTag;
            _audioSfxConfigOverride = decoration._audioSfxConfigOverride;
        }

        /// <summary>
        /// Loads one tag at a time. An empty id skips its load and leaves the earlier property
        /// value in place. A loaded tag of an unexpected type sets the property to null. The audio
        /// override stays a plain id.
        /// </summary>
        public async UniTask Unfold()
        {
            Tag tag = null;

            if (!string.IsNullOrEmpty(_decorationsCategoryTag))
            {
                tag = await s_decorationTagLoader.GetAsync(_decorationsCategoryTag);
                DecorationsCategory = tag as DecorationsCategoryTag;
            }
            if (!string.IsNullOrEmpty(_materialTag))
            {
                tag = await s_materialTagLoader.GetAsync(_materialTag);
                MaterialTag = tag as ItemMaterialTag;
            }
            if (!string.IsNullOrEmpty(_sizeTag))
            {
                tag = await s_sizeTagLoader.GetAsync(_sizeTag);
                SizeTag = tag as ItemSizeTag;
            }
        }

    }
}
