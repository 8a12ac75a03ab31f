/*
 * Item property with no data. Apply, configuring and the empty definition are all virtual, so a
 * subclass can supply its own.
 */
using System;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class EquipmentDefinition : ICustomItemProperty
    {
        public virtual void Apply(ICustomItemProperty variation)
        {
        }

        public virtual void ConfigureFromStringDefinition(string definition)
        {
        }

        public virtual string GetStringDefinition()
        {
            return string.Empty;
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(EquipmentDefinition));
        }
    }
}
