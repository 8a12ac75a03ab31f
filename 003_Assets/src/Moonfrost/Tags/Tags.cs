/*
 * Abstract base for tag assets. Each tag is identified and sorted through explicit interface
 * members backed by its serialized name and order.
 */
using UnityEngine;
using MFAttributes;
using Moonfrost.Data;
using CALVAREN.Serialisation.Helpers;

namespace Moonfrost.Tags
{
    [StaticDataGroup(DATA_GROUP, true, "Tag")]
    public abstract class Tag : ScriptableObject, IIdentifiable<string>, IOrderable
    {
        public const string DATA_GROUP = "Moonfrost.Tag";
        public const string NameOfDataGroup = DATA_GROUP;
        public const string NameColumn = "Tag";

        public string Name => _name;
        /// <summary>
        /// The name doubles as the id and can be read as Id only through the interface.
        /// </summary>
        string IIdentifiable<string>.Id => _name;

        int IOrderable.OrderIndex => _order;

        [SerializeField] private string _name;
        [SerializeField] private int _order;

    }

}
