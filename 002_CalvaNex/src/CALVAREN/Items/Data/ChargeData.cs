/*
 * Item property tracking charge. Full charge and drop rate make up the definition, while current
 * charge is runtime state. The definition is the two integers joined by '.', so full 100 and rate
 * 5 give "100.5". Configuring parses them and refills current charge to full, which fires
 * OnChange. SerializeCustom and DeserializeCustom carry only the current charge, so a saved level
 * is restored on top of the definition.
 */
using System;
using System.Text;
using CALVAREN.Items.Data;
using Newtonsoft.Json;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [System.Serializable]
    public class ChargeData : ICustomItemProperty
    {
        [SerializeField, JsonProperty]
        private int _fullCharge;
        
        [SerializeField, JsonProperty]
        private int _chargeDropRate;
        
        /// <summary>
        /// Kept out of JSON and saved separately through SerializeCustom.
        /// </summary>
        [JsonIgnore]
        private int _currentCharge;
        event Action _onChange;
     
        [JsonIgnore]
        public int FullCharge
        {
            get => _fullCharge;
            set => _fullCharge = value;
        }

        [JsonIgnore]
        public int ChargeDropRate
        {
            get => _chargeDropRate;
            set => _chargeDropRate = value;
        }

        [JsonIgnore]
        public int CurrentCharge
        {
            get => _currentCharge;
            // Every assignment raises OnChange, even when the value is unchanged.
            set
            {
                _currentCharge = value;
                OnChange?.Invoke();
            }
        }

        [JsonIgnore]
        public Action OnChange { get => _onChange; set => _onChange = value; }

        public ChargeData(){}

        /// <summary>
        /// Parameter names match the field names so Json.NET can bind them. Current charge starts
        /// full.
        /// </summary>
        [JsonConstructor]
        public ChargeData(int _fullCharge, int _chargeDropRate)
        {
            this._fullCharge = _fullCharge;
            this._chargeDropRate = _chargeDropRate;
            _currentCharge = _fullCharge;
        }

        public void ConfigureFromStringDefinition(string definition)
        {
            // Expects at least two '.'-separated integers. int.Parse throws on any other text.
            string[] split = definition.Split('.');
            FullCharge = int.Parse(split[0]);
            ChargeDropRate = int.Parse(split[1]);
            CurrentCharge = _fullCharge;
        }

        public string GetStringDefinition()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_fullCharge);
            sb.Append('.');
            sb.Append(_chargeDropRate);
            return sb.ToString();
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(ChargeData));
        }

        public string SerializeCustom()
        {
            return _currentCharge.ToString();
        }

        /// <summary>
        /// Sets the field directly, so OnChange is not raised.
        /// </summary>
        public void DeserializeCustom(string data)
        {
            _currentCharge = int.Parse(data);
        }
    }
}
