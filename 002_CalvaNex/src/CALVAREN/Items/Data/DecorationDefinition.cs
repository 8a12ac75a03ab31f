/*
 * Item property with no data. Apply and configuring do nothing, the definition is empty, and Apply
 * is virtual so a subclass can override it.
 */
using System;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class DecorationDefinition : ICustomItemProperty
    {
        public virtual void Apply(ICustomItemProperty variation)
        {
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
            return new ReferencedProperty(this, typeof(DecorationDefinition));
        }
    }
}
