/*
 * A damage type asset, created from the editor's asset menu, identified by a string id and ordered
 * by an index.
 */
using MFAttributes;
using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost.Items.Data
{
    [CreateAssetMenu(fileName = "DamageType", menuName = "Moonfrost/Damage Type")]
    [MFAttributes.StaticDataGroup(kDataGroupName)]
    public class DamageType : ScriptableObject, Moonfrost.Data.IIdentifiable<string>, IOrderable
    {
        public const string kDataGroupName = "DamageType";

        /// <summary>
        /// Assets saved under the former field name m_name still load into _id.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("m_name")]
        private string _id;

        [SerializeField]
        private int _orderIndex = 0;

        public string Id => _id;

        public int OrderIndex => _orderIndex;
    }
}
