/*
 * Item property with no data. Apply, configuring and the empty definition are virtual, so a
 * subclass can override all three.
 */
using System;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [System.Serializable]
    public class UIParamsDefinition : ICustomItemProperty
    {
        public virtual void Apply(ICustomItemProperty variation)
        {
        }

        public virtual void ConfigureFromStringDefinition(string definition)
        {
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(UIParamsDefinition));
        }

        public virtual string GetStringDefinition()
        {
            return string.Empty;
        }
    }
}
