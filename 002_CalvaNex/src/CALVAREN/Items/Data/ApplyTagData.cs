/*
 * Item property with no data. Its definition is empty, configuring ignores the input, and
 * ToProperty wraps it with its own type.
 */
using System;
using CALVAREN.Items.Data;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [System.Serializable]
    public class ApplyTagData : ICustomItemProperty
    {
        public string GetStringDefinition()
        {
            return string.Empty;
        }

        public void ConfigureFromStringDefinition(string definition)
        {
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(ApplyTagData));
        }
    }
}
