/*
 * Holds the descriptive data of one item kind and converts it to and from a single colon-separated
 * string, or to JSON through an ItemDefinitionModel. SerializeCustom writes fourteen fields in a
 * fixed order, and DeserializeCustom reads them back by position, so the two methods must change
 * together. StorageType is set only by the constructor or its setter: neither the custom string
 * nor CopyEssentials carries it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CALVAREN.Items.Container;
using CALVAREN.Serialisation;
using Newtonsoft.Json;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class ItemDefinition : ICustomSerializable, ICustomDeserializable,
        IModelSerializable<ItemDefinitionModel>
    {
        public string PrefabName
        {
            get => _prefabName;
            set => _prefabName = value;
        }

        public string Id
        {
            get => _id;
            set => _id = value;
        }

        public string GroupId
        {
            get => _groupId;
            set => _groupId = value;
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public string Description
        {
            get => _description;
            set => _description = value;
        }

        public string Rarity
        {
            get => _rarity;
            set => _rarity = value;
        }

        public int Quality
        {
            get => _quality;
            set => _quality = value;
        }

        public bool IsStackable
        {
            get => _isStackable;
            set => _isStackable = value;
        }

        public string Thumbnail
        {
            get => _thumbnail;
            set => _thumbnail = value;
        }

        public List<string> AllTags
        {
            get => _allTags;
            set => _allTags = value;
        }

        public string ObjectTypeTag
        {
            get => _objectType;
            set => _objectType = value;
        }

        public string InfoItemType
        {
            get => _infoItemType;
            set => _infoItemType = value;
        }

        public int MaxStackSize
        {
            get => _maxStackSize;
            set => _maxStackSize = value;
        }


        public AdditionalData AdditionalData
        {
            get
            {
                if (_additionalData == null) return null;
                return _additionalData;
            }
            set => _additionalData = value;
        }

        public ItemDataStorage.StorageType StorageType
        {
            get => _storageType;
            set => _storageType = value;
        }

        // IDs
        private string _prefabName,
            _id,
            _groupId;

        //Content
        private string _name,
            _description,
            _rarity;

        private int _quality;

        private bool _isStackable;

        private string _thumbnail;

        /// <summary>
        /// Starts as an empty list so that SerializeCustom can enumerate tags on a new instance.
        /// The setter, DeserializeCustom and CopyEssentials replace the list.
        /// </summary>
        private List<string> _allTags = new List<string>();

        private AdditionalData _additionalData;

        private string _objectType;

        private string _infoItemType;

        private int _maxStackSize;


        private ItemDataStorage.StorageType _storageType;


        /// <summary>
        /// Gives every new definition an empty AdditionalData, so SerializeCustom writes that
        /// object's string in field 9 unless the property is later set to null.
        /// </summary>
        public ItemDefinition(ItemDataStorage.StorageType type)
        {
            _storageType = type;

            AdditionalData = new AdditionalData();
        }

        /// <summary>
        /// Copies the identity and content fields but leaves this instance's AdditionalData and
        /// StorageType as they were. The tag list is assigned by reference, so both definitions
        /// then share one list, and a tag added through either shows in both.
        /// </summary>
        public void CopyEssentials(ItemDefinition other)
        {
            _prefabName = other._prefabName;
            _id = other._id;
            _groupId = other._groupId;
            _name = other._name;
            _description = other._description;
            _rarity = other._rarity;
            _quality = other._quality;
            _isStackable = other._isStackable;
            _thumbnail = other._thumbnail;
            _allTags = other._allTags;
            _objectType = other._objectType;
            _infoItemType = other._infoItemType;
            _maxStackSize = other._maxStackSize;


        }

        #region Serialization

        /// <summary>
        /// Separates the fourteen top-level fields. Only Name and Description are escaped, so
        /// fields are found by position only while the other fields contain no ':'.
        /// </summary>
        const char SERIALIZATION_SEPARATOR = ':';
        /// <summary>
        /// Ends each tag inside the tags field; for example, tags a and b are written as a_b_.
        /// </summary>
        const char SERIALIZATION_PROPERTY_SEPARATOR = '_';

        public string SerializeCustom()
        {
            var builder = new StringBuilder();
            builder.Append(PrefabName);
            builder.Append(SERIALIZATION_SEPARATOR);
            builder.Append(Id);
            builder.Append(SERIALIZATION_SEPARATOR);
            builder.Append(GroupId);
            builder.Append(SERIALIZATION_SEPARATOR);
            builder.Append(EscapeSeparator(Name));
            builder.Append(SERIALIZATION_SEPARATOR);
            builder.Append(EscapeSeparator(Description));
            builder.Append(SERIALIZATION_SEPARATOR);
            builder.Append(Rarity);
            builder.Append(SERIALIZATION_SEPARATOR);
            builder.Append(Quality);
            builder.Append(SERIALIZATION_SEPARATOR);
            builder.Append(IsStackable);
            builder.Append(SERIALIZATION_SEPARATOR);
            builder.Append(Thumbnail);
            builder.Append(SERIALIZATION_SEPARATOR);
            // A null AdditionalData leaves field 9 empty, but the separator is still written so
            // that later positions stay fixed.
            if(AdditionalData != null)
                builder.Append(AdditionalData.SerializeCustom());
            builder.Append(SERIALIZATION_SEPARATOR);
            foreach (var tag in AllTags)
            {
                // Empty or null tags are skipped, since each would add only a bare separator.
                if (string.IsNullOrEmpty(tag)) continue;
                builder.Append(tag);
                builder.Append(SERIALIZATION_PROPERTY_SEPARATOR);
            }

            builder.Append(SERIALIZATION_SEPARATOR);
            builder.Append(ObjectTypeTag);
            builder.Append(SERIALIZATION_SEPARATOR);
            builder.Append(InfoItemType);
            builder.Append(SERIALIZATION_SEPARATOR);
            // No separator follows the last field, so a full string splits into exactly fourteen
            // parts, indices 0 to 13, when no field holds a ':'.
            builder.Append(MaxStackSize);
            return builder.ToString();
        }

        // Name and description are free text: '%' and the separator are written as their %XX escapes.
        private static string EscapeSeparator(string text)
        {
            // '%' must be replaced first; replacing ':' first would turn its own %3A into %253A.
            // For example, "1:2 at 5%" becomes "1%3A2 at 5%25", which Uri.UnescapeDataString in
            // DeserializeCustom turns back exactly. Null text stays null, and the builder appends
            // nothing for it.
            return text?.Replace("%", "%25").Replace(SERIALIZATION_SEPARATOR.ToString(), "%3A");
        }

        public void DeserializeCustom(string data)
        {
            // Indices below follow the write order in SerializeCustom. The data must not be null,
            // because Split is called on it directly.
            WrappedString wrapper = new WrappedString(data.Split(SERIALIZATION_SEPARATOR));

            PrefabName = wrapper.GetString(0);

            Id = wrapper.GetString(1);

            GroupId = wrapper.GetString(2);

            Name = Uri.UnescapeDataString(wrapper.GetString(3));

            Description = Uri.UnescapeDataString(wrapper.GetString(4));

            Rarity = wrapper.GetString(5);

            Quality = wrapper.GetInt(6);

            IsStackable = wrapper.GetBool(7);

            Thumbnail = wrapper.GetString(8);

            // A fresh object is created before field 9 is read, so any AdditionalData held before
            // is replaced rather than merged.
            AdditionalData = new AdditionalData();

            AdditionalData.DeserializeCustom(wrapper.GetString(9));

            AllTags = new List<string>();
            // Split keeps empty pieces, so the separator written after the last tag yields an
            // empty final entry; "a_b_" gives a, b and an empty string. SerializeCustom skips that
            // empty entry, so writing the tags again gives the same string.
            string[] tags = wrapper.GetString(10).Split(SERIALIZATION_PROPERTY_SEPARATOR);
            foreach (var tag in tags)
            {
                AllTags.Add(tag);
            }


            ObjectTypeTag = wrapper.GetString(11);

            InfoItemType = wrapper.GetString(12);

            MaxStackSize = wrapper.GetInt(13);
        }

        #endregion

        public ItemDefinitionModel GetSerializableModel()
        {
            return new ItemDefinitionModel(this);
        }

        public string SerializeJSON()
        {
            // Serializes the model returned by GetSerializableModel rather than this object, so
            // the JSON holds whatever ItemDefinitionModel exposes.
            return JsonConvert.SerializeObject(GetSerializableModel());
        }
    }
}
