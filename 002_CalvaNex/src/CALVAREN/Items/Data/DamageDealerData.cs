/*
 * Item property with no data: an empty definition, a configure step that does nothing, and a
 * wrapper of its own type.
 */
using System;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [System.Serializable]
    public class DamageDealerData : ICustomItemProperty
    {
        public void ConfigureFromStringDefinition(string definition)
        {
        }

        public string GetStringDefinition()
        {
            return "";
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(DamageDealerData));
        }
    }
}
