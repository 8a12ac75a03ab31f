using System;
using Newtonsoft.Json;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    /// <summary>
    /// Durability counter for an item. Charges and the notification threshold are configuration;
    /// the current durability starts lazily at _startCharge.
    /// </summary>
    [Serializable]
    public class WearoutData : ICustomItemProperty
    {
        /// <summary>
        /// Event called on data change
        /// </summary>
        public event Action OnChange;
        /// <summary>
        /// Current durability of item
        /// </summary>
        [JsonIgnore]
        public int DurabilityLeft
        {
            get
            {
                // A read before any set or deserialization starts from _startCharge, e.g. start 80
                // gives 80.
                if(!_isInitialized)
                {
                    FirstDynamicInitialization();
                }
                return _durabilityLeft;
            }
            set
            {
                // Marks the value initialized so later reads keep it. OnChange fires on every set,
                // even when the value is unchanged.
                _isInitialized = true;
                _durabilityLeft = value;
                OnChange?.Invoke();
            }
        }
        /// <summary>
        /// Maximum charge of item
        /// </summary>
        [JsonIgnore]
        public int MaxCharge => _maxCharge;
        /// <summary>
        /// Starting charge of item
        /// </summary>
        [JsonIgnore]
        public int StartCharge => _startCharge;
        /// <summary>
        /// Number of uses left before the item is destroyed to notify user about it
        /// </summary>
        [JsonIgnore]
        public int UsesForWearoutNotification => _usesForWearoutNotification;

        [SerializeField]
        [JsonProperty]
        private int _maxCharge;
        [SerializeField]
        [JsonProperty]
        private int _startCharge;
        [SerializeField]
        [JsonProperty]
        private int _usesForWearoutNotification;
        /// <summary>
        /// A private field without JsonProperty, so JSON skips it; only SerializeCustom carries it.
        /// </summary>
        private int _durabilityLeft;
        private bool _isInitialized;
        public WearoutData() {}

        /// <summary>
        /// Newtonsoft matches these parameter names to the "_maxCharge"-style JSON properties, so
        /// the names must stay aligned.
        /// </summary>
        [JsonConstructor]
        public WearoutData(int _maxCharge, int _startCharge, int _usesForWearoutNotification)
        {
            this._maxCharge = _maxCharge;
            this._startCharge = _startCharge;
            this._usesForWearoutNotification = _usesForWearoutNotification;
        }

        private void FirstDynamicInitialization()
        {
            _durabilityLeft = _startCharge;
            _isInitialized = true;
        }
        /// <summary>
        /// Wrapper for data
        /// </summary>
        /// <returns></returns>
        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(WearoutData));
        }

        /// <summary>
        /// Example: max 100, start 80, notify 5 gives "100.80.5".
        /// </summary>
        public string GetStringDefinition()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append(_maxCharge);
            stringBuilder.Append(ICustomItemProperty.SER_SEPARATOR);
            stringBuilder.Append(_startCharge);
            stringBuilder.Append(ICustomItemProperty.SER_SEPARATOR);
            stringBuilder.Append(_usesForWearoutNotification);
            return stringBuilder.ToString();
        }

        public void ConfigureFromStringDefinition(string definition)
        {
            // A null or empty definition leaves every value unchanged. Otherwise three integer
            // fields are required, and Parse or the indexing throws.
            if (string.IsNullOrEmpty(definition))
                return;
            string[] separated = definition.Split(ICustomItemProperty.SER_SEPARATOR);
            _maxCharge = int.Parse(separated[0]);
            _startCharge = int.Parse(separated[1]);
            _usesForWearoutNotification = int.Parse(separated[2]);
            _durabilityLeft = _startCharge;
        }
        /// <summary>
        /// Custom serialization. Only saves current _durabilityLeft value, once the script is deserialized this value is replaced with _startCharge
        /// </summary>
        /// <returns>Serialized value</returns>
        public string SerializeCustom()
        {
            // Only the current durability is written, e.g. "37"; the charges come from the string
            // definition.
            return string.Format("{0}", _durabilityLeft);
        }
        /// <summary>
        /// Deserialization. Sets current durability to _data value
        /// </summary>
        /// <param name="data">Serialized value</param>
        public void DeserializeCustom(string data)
        {
            // Goes through the setter, so it marks the value initialized and raises OnChange;
            // non-integer data throws.
            DurabilityLeft = int.Parse(data);
        }
    }
}
