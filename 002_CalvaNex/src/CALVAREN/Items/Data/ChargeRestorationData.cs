/*
 * Item property carrying a charge key, set through the inspector or the ChargeKey property. The
 * key is not part of the string definition, which is empty, and configuring from a string changes
 * nothing.
 */
using CALVAREN.Items.Data;
using System;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [System.Serializable]
    public class ChargeRestorationData : ICustomItemProperty
    {
        [SerializeField]
        private string _chargeKey;

        public string ChargeKey
        {
            get => _chargeKey;
            set => _chargeKey = value;
        }

        public void ConfigureFromStringDefinition(string definition)
        {
            
        }

        public string GetStringDefinition()
        {
            return "";
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(ChargeRestorationData));
        }
    }
}
