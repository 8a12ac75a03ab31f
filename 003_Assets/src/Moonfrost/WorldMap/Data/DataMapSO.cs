/*
 * Unity asset that wraps one DataMap so a map can be stored as an asset.
 */
using Moonfrost.WorldMap.Data.Zone;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    public class DataMapSO : ScriptableObject
    {
        public DataMap Data;
    }
}
