/*
 * Item size tag asset made from the editor menu; it carries only a data path built from the group
 * name.
 */
using MFAttributes;
using UnityEngine;

namespace Moonfrost.Tags
{
    [CreateAssetMenu(fileName = "ItemSize_", menuName = "Moonfrost/Tags/Items/Size")]
    [StaticDataGroup(NameOfDataGroup, true, NameColumn)]
    public class ItemSizeTag : Tag
    {
        public const string DATA_PATH = "Moonfrost/" + NameOfDataGroup + "/";
    }
}
