/*
 * Item material tag asset that names its data group with its own private constant rather than the
 * inherited group name.
 */
using MFAttributes;
using UnityEngine;

namespace Moonfrost.Tags
{
    [CreateAssetMenu(fileName = "ItemMaterial_", menuName = "Moonfrost/Tags/Items/Material")]
    [StaticDataGroup(DATA_GROUP, true, Tag.NameColumn)]
    public class ItemMaterialTag : Tag
    {
        private const string DATA_GROUP = "Moonfrost.ItemMaterialTag";
        public const string DATA_PATH = "Moonfrost/" + DATA_GROUP + "/";
    }
}
