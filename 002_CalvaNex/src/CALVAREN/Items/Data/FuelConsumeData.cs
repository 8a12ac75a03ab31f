/*
 * Item property naming the fuel an item uses, how many units each use takes, and whether a failed
 * use still takes fuel. Values come from the constructor or the inspector. The string definition
 * is empty and configuring from it changes nothing.
 */
using System;
using MFAttributes;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class FuelConsumeData : ICustomItemProperty
    {
        [ItemDefinitionID]
        [SerializeField] private string _fuelId;
        [SerializeField] private int _consumptionPerUse = 1;
        [SerializeField] private bool _consumeFuelOnFail = true;

        public string FuelId => _fuelId;
        public int ConsumptionPerUse => _consumptionPerUse;
        public bool ConsumeFuelOnFail => _consumeFuelOnFail;

        /// <summary>
        /// Overwrites the field defaults with the given arguments.
        /// </summary>
        public FuelConsumeData(string FuelId, int ConsumptionPerUse, bool ConsumeFuelOnFail) 
        {
            this._fuelId = FuelId;
            this._consumptionPerUse = ConsumptionPerUse;
            this._consumeFuelOnFail = ConsumeFuelOnFail;
        }

        public void ConfigureFromStringDefinition(string definition)
        {
        }

        public string GetStringDefinition()
        {
            return string.Empty;
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(FuelConsumeData));
        }
    }
}
