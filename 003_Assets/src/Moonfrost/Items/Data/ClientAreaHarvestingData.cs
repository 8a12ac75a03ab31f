using System;
using CALVAREN.Items.Data;
using Newtonsoft.Json;
using UnityEngine;

namespace Moonfrost.Items.Data
{
    /// <summary>
    /// Item data that allows an item to harvest an area.
    /// </summary>
    [Serializable]
    public class ClientAreaHarvestingData: AreaHarvestingData
    {
        /// <summary>
        /// Harvest chance starts at 1 and the fail increase at 0.1 unless the asset overrides them.
        /// </summary>
        public float HarvestChance => _harvestChance;

        public float ChanceIncreaseOnFail => _chanceIncreaseOnFail;

        [SerializeField]
        private float _harvestChance = 1f;
        [SerializeField]
        private float _chanceIncreaseOnFail = 0.1f;
    }
}
