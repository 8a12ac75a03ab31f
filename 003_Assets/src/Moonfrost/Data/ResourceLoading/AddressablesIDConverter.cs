/*
 * Builds an item's resource path: spaces are stripped from the ID, the ID fills the template's {0}
 * slot, and the result is joined under the parent path.
 */
using UnityEngine;
using System.IO;

namespace Moonfrost.Data.ResourceLoading
{
    public class AddressablesIDConverter
    {
        public AddressablesIDConverter(string parentPath, string itemIDTemplate)
        {
            m_parentPath = parentPath;
            m_itemIDTemplate = itemIDTemplate;
        }

        /// <summary>
        /// For example, ID "Iron Sword" with template "{0}.prefab" and parent "Items" gives
        /// "Items/IronSword.prefab", using the platform's path separator.
        /// </summary>
        public string ConvertID<TItemId>(TItemId itemId)
        {
            string itemIDWithoutSpaces = itemId.ToString().Replace(" ", "");
            string itemIDPath = string.Format(m_itemIDTemplate, itemIDWithoutSpaces);
            return Path.Combine(m_parentPath, itemIDPath);
        }

        private string m_parentPath;
        private string m_itemIDTemplate;
    }
}
