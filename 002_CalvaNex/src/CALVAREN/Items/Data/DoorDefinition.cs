/*
 * Item property with no data. Its virtual definition methods write an empty string and read
 * nothing.
 */
using System;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class DoorDefinition : ICustomItemProperty
    {
        public virtual string GetStringDefinition()
        {
            return string.Empty;
        }

        public virtual void ConfigureFromStringDefinition(string definition)
        {
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(DoorDefinition));
        }
    }
}
