/*
 * Base for item components that carry a charge. Current and full values live in a ChargeData that
 * can be swapped as a custom property, exposed as a 0 to 1 ratio through IChargeProvider, and
 * observed through IBinding handlers that fire when remainingCharge changes.
 */
using System;
using CALVAREN.Items;
using CALVAREN.Items.Data;
using Newtonsoft.Json;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public abstract class ChargeComponent<TOwner, TTarget> : ItemComponent<TOwner, TTarget>, IDefinitiveItemComponent, 
        IChargeProvider, IBinding where TOwner : BaseItem where TTarget : class, ITarget
    {
        [SerializeField, JsonProperty]
        private CALVAREN.Items.Data.ChargeData _charge = new();

        /// <summary>
        /// Starts as an empty delegate so invoking it never needs a null check.
        /// </summary>
        protected System.Action ChargeChangedHandler = () => { };

        public CALVAREN.Items.Data.ChargeData chargeData
        {
            get => _charge;
            set => _charge = value;
        }

        public int fullCharge => chargeData.FullCharge;
        public int chargeDropRate => chargeData.ChargeDropRate;

        protected int remainingCharge
        {
            get => _charge.CurrentCharge;
            set
            {
                // Writing an unchanged value is ignored, so handlers are notified only on real
                // changes.
                if (_charge.CurrentCharge == value)
                {
                    return;
                }
                _charge.CurrentCharge = value;
                ChargeChangedHandler();
            }
        }

        public override void Initialise()
        {
            base.Initialise();

            // The refill does not notify, and the handler is then reset, dropping any subscription
            // made before Initialise runs.
            _charge.CurrentCharge = fullCharge;
            ChargeChangedHandler = () => { };
        }

        public void ApplyData(ref CALVAREN.Items.Data.ChargeData data) {
            _charge = data;
        }

        /// <summary>
        /// Example: 30 of a full 120 gives 0.25.
        /// </summary>
        float IChargeProvider.Value => (float)_charge.CurrentCharge / (float)fullCharge;
        
        public virtual string ComponentName => nameof(ChargeComponent<TOwner, TTarget>);

        void IBinding.Subscribe(System.Action handler)
        {
            // Removing first keeps a repeated Subscribe from adding the same handler twice.
            ChargeChangedHandler -= handler;
            ChargeChangedHandler += handler;
        }

        void IBinding.Unsubscribe(System.Action handler)
        {
            ChargeChangedHandler -= handler;
        }

        public virtual ICustomItemProperty GetPropertyDefinition()
        {
            return chargeData;
        }

        public virtual void ApplyProperty(ICustomItemProperty property)
        {
            chargeData = (CALVAREN.Items.Data.ChargeData)property;
        }
    }
}
