/*
 * Addressables reference, typed to DataMapSO, that is created from an asset GUID.
 */
using UnityEngine.AddressableAssets;

namespace Moonfrost.WorldMap.Data
{
    [System.Serializable]
    public class DataMapSORef : AssetReferenceT<DataMapSO>
    {
        public DataMapSORef(string guid) : base(guid)
        {
        }
    }
}
