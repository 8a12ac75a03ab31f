/*
 * Plain JSON shapes for a storage group and one item definition. The definition model copies every
 * field from an ItemDefinition except StorageType, dropping empty tags, and turns the
 * AdditionalData into an array of ElementWrapper entries. PopulateDefinition copies the fields
 * back onto an existing definition and refills its AdditionalData from that array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Serialisation;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class ItemDataStorageGroupModel
    {
        public ItemDefinitionModel[] items;
    }

    [Serializable]
    public class ItemDefinitionModel
    {
        public string id;
        public string prefabName;
        public string groupId;
        public string name;
        public string description;
        public string rarity;
        public int quality;
        public bool isStackable;
        public int maxStackSize;
        public string thumbnail;
        public string objectType;
        public string infoItemType;
        public string[] allTags;
        /// <summary>
        /// Each wrapper carries its property as a type token and a JSON body, resolved when the
        /// wrapper is deserialized.
        /// </summary>
        public ElementWrapper[] additionalData;

        [JsonConstructor]
        public ItemDefinitionModel()
        {
        }


        public ItemDefinitionModel(ItemDefinition def)
        {
            id = def.Id;
            prefabName = def.PrefabName;
            groupId = def.GroupId;
            name = def.Name;
            description = def.Description;
            rarity = def.Rarity;
            quality = def.Quality;
            isStackable = def.IsStackable;
            maxStackSize = def.MaxStackSize;
            thumbnail = def.Thumbnail;
            objectType = def.ObjectTypeTag;
            infoItemType = def.InfoItemType;
            // Null and empty tags are filtered out, so ["a","","b"] is stored as ["a","b"].
            List<string> fixedTags = new List<string>();
            foreach (var tag in def.AllTags)
            {
                if(!string.IsNullOrEmpty(tag))
                    fixedTags.Add(tag);
            }
            allTags = fixedTags.ToArray();
            // Requires a non-null AdditionalData on the definition.
            additionalData = def.AdditionalData.GetReferencedPropertyArray();
        }

        /// <summary>
        /// Only mutates the passed definition and never reassigns it. Its StorageType and
        /// AdditionalData instance are kept.
        /// </summary>
        public void PopulateDefinition(ref ItemDefinition def)
        {
            def.Id = id;
            def.PrefabName = prefabName;
            def.GroupId = groupId;
            def.Name = name;
            def.Description = description;
            def.Rarity = rarity;
            def.Quality = quality;
            def.IsStackable = isStackable;
            def.MaxStackSize = maxStackSize;
            def.Thumbnail = thumbnail;
            def.ObjectTypeTag = objectType;
            def.InfoItemType = infoItemType;
            // Builds a new list, so the definition does not share the model's array. A null
            // allTags makes ToList throw.
            def.AllTags = allTags.ToList();
            // Relies on the ItemDefinition constructor having created AdditionalData.
            def.AdditionalData.PopulateReferencedProps(additionalData);
        }
    }
}
