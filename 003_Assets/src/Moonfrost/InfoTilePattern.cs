using Moonfrost.Data;
using UnityEngine;

namespace Moonfrost
{
    /// <summary>A tile pattern asset (static data "TilePattern"), found by its id.</summary>
    [CreateAssetMenu(fileName = "InfoTilePattern", menuName = "Moonfrost/Data/InfoTilePattern")]
    public class InfoTilePattern : ScriptableObject, IIdentifiable<string>
    {
        /// <summary>
        /// The asset is found by this id.
        /// </summary>
        [SerializeField] private string _id;

        public string Id => _id;
    }
}
