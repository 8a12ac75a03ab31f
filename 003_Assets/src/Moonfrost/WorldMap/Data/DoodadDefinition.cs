/*
 * Defines a doodad asset made from the editor menu. Its serialized name doubles as its string Id,
 * and it holds an addressable reference to a BasePuppet prefab.
 */
using System;
using MFAttributes;
using CALVAREN.WorldMap;
using Moonfrost.Data;
using ProjectDawn.Navigation;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    [CreateAssetMenu(fileName = "DoodadDefinition", menuName = "Moonfrost/Data/Doodad Definition")]
    [StaticDataGroup("Doodad")]
    public class DoodadDefinition : ScriptableObject, IIdentifiable<string>, IOrderable
    {
        public string Id => _name;
        
        /// <summary>
        /// The order comes from the string hash of the name, so doodads with equal names share an
        /// order index. Reading it while _name is null throws.
        /// </summary>
        public int OrderIndex => _name.GetHashCode();
        
        [SerializeField]
        private string _name;
        public AssetReferenceT<BasePuppet> Prefab => _doodadPrefab;
        
        [SerializeField]
        private AssetReferenceT<BasePuppet> _doodadPrefab;
    }
}
