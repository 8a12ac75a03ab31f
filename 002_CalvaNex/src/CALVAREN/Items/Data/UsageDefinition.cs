/*
 * Item property made of five usage flags. The string definition is the flags as bool text joined
 * by '.'. The order is continuous, prevent above/below, block movement, placeable, block rotation.
 * Configuring reads them in that same order.
 */
using CALVAREN.Items.Data;
using System;
using System.Text;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class UsageDefinition : ICustomItemProperty
    {
        public bool IsContinuous;
        public bool IsPreventUsageAboveBelow;
        public bool BlockMovementOnUse;
        public bool BlockRotationOnUse;
        public bool IsPlaceable;

        public void Apply(ICustomItemProperty variation)
        {
            UsageDefinition definition = variation as UsageDefinition;
            IsContinuous = definition.IsContinuous;
            IsPreventUsageAboveBelow = definition.IsPreventUsageAboveBelow;
            BlockMovementOnUse = definition.BlockMovementOnUse;
            BlockRotationOnUse = definition.BlockRotationOnUse;
            IsPlaceable = definition.IsPlaceable;
        }

        public void ConfigureFromStringDefinition(string definition)
        {
            if (string.IsNullOrEmpty(definition)) return;

            // Needs at least five parts, each "True" or "False" in any letter case, or bool.Parse
            // throws. Null or empty input keeps the current flags.
            string[] splitter = definition.Split('.');
            IsContinuous = bool.Parse(splitter[0]);
            IsPreventUsageAboveBelow = bool.Parse(splitter[1]);
            BlockMovementOnUse = bool.Parse(splitter[2]);
            IsPlaceable=bool.Parse(splitter[3]);
            BlockRotationOnUse = bool.Parse(splitter[4]);
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(UsageDefinition));
        }

        public string GetStringDefinition()
        {
            // Example: only IsContinuous and IsPlaceable set gives "True.False.False.True.False".
            StringBuilder sb = new StringBuilder();
            sb.Append(IsContinuous);
            sb.Append('.');
            sb.Append(IsPreventUsageAboveBelow);
            sb.Append('.');
            sb.Append(BlockMovementOnUse);
            sb.Append('.');
            sb.Append(IsPlaceable);
            sb.Append('.');
            sb.Append(BlockRotationOnUse);
            return sb.ToString();
        }
    }
}
