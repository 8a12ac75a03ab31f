/*
 * An item property that carries no data: configuring from a string does nothing, and its string
 * definition is always empty.
 */
using CALVAREN.Serialisation;
using System;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class YieldOnDestroyData : ICustomItemProperty
    {
        public void ConfigureFromStringDefinition(string definition)
        {
        }

        public string GetStringDefinition()
        {
            return String.Empty;
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(YieldOnDestroyData));
        }
    }
}
