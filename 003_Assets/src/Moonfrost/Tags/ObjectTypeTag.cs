/*
 * Object type tag asset with an optional parent type, which forms the hierarchy that
 * ObjectTypeCollection walks.
 */
using MFAttributes;
using UnityEngine;

namespace Moonfrost.Tags
{
    [CreateAssetMenu(fileName = "ObjectType_", menuName = "Moonfrost/Tags/Object Type")]
    [StaticDataGroup(NameOfDataGroup, true, NameColumn)]
    public class ObjectTypeTag : Tag
    {
        [field: SerializeField]
        public ObjectTypeTag ParentTag { get; private set; }
    }
}
