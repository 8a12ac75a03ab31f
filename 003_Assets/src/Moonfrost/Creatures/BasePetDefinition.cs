/*
 * Describes one creature type as a serialized asset: an addressable prefab reference, a footprint
 * shape, a name, a sort index and an object-type tag. The name serves as the identifier and the
 * sort index serves as the order, both through explicit interface members. GetInstanceForWorld
 * instantiates the referenced prefab as T.
 */
using UnityEngine;
using Moonfrost.Data;
using UnityEngine.AddressableAssets;
using CALVAREN.WorldMap;
using Moonfrost.Tags;

namespace Moonfrost.Creatures
{
    public class BaseCreatureDefinition<T> : ScriptableObject, ITagProvider<ObjectTypeTag>, IIdentifiable<string>, IOrderable where T : UnityEngine.Object, ICreature
    {
        [SerializeField] private AssetReferenceT<T> m_prefab;
        [field: SerializeField] public AreaShape AreaShape { get; private set; }

        [SerializeField] protected string _name;
        [SerializeField, Tooltip("Index for ordering definitions")] private int _orderIndex;

        public AssetReferenceT<T> CreatureReference => m_prefab;

        public string Name => _name;

        /// <summary>
        /// The display name is also the lookup id, so two definitions with the same name share one
        /// id.
        /// </summary>
        string IIdentifiable<string>.Id => _name;

        int IOrderable.OrderIndex => _orderIndex;

        [field: SerializeField] public ObjectTypeTag ObjectType { get; private set; }

        ObjectTypeTag ITagProvider<ObjectTypeTag>.Tag => ObjectType;

        public T GetInstanceForWorld() => m_prefab.InstantiateAs<T>();
    }
}
