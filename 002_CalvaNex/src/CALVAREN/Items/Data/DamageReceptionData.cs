/*
 * Item property for taking damage. Max health and the two destruction delays are inspector
 * settings, while Health is runtime state. The definition is empty and configuring from it does
 * nothing, so only current health is saved, through SerializeCustom and DeserializeCustom.
 */
using System;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class DamageReceptionData : ICustomItemProperty
    {
        [SerializeField]
        private float _maxHealth = 100;
        [SerializeField]
        private float _destructionDelay;
        [SerializeField]
        private float _destructionEventDelay;
        /// <summary>
        /// Starts at zero. Nothing in this class sets it from MaxHealth.
        /// </summary>
        private float _health;

        public float MaxHealth
        {
            get => _maxHealth;
            set => _maxHealth = value;
        }

        public float DestructionDelay
        {
            get => _destructionDelay;
            set => _destructionDelay = value;
        }

        public float DestructionEventDelay
        {
            get => _destructionEventDelay;
            set => _destructionEventDelay = value;
        }

        public float Health { get { return _health; } set { _health = value; } }

        public void ConfigureFromStringDefinition(string definition)
        {
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(DamageReceptionData));
        }

        public string GetStringDefinition()
        {
            return "";
        }

        public string SerializeCustom()
        {
            return $"{_health}";
        }

        public void DeserializeCustom(string data)
        {
            // This parse and the interpolation in SerializeCustom both follow the current
            // culture's number format.
            _health = float.Parse(data);
        }
    }
}
