/*
 * Item property holding a sell value. Its string definition is that number as decimal text, so 25
 * gives "25".
 */
using CALVAREN.Items.Data;
using System;
using System.Text;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class EconomicsDefinition : ICustomItemProperty
    {
        public uint ItemSellValue;

        public EconomicsDefinition(uint ItemSellValue = 0) 
        {
            this.ItemSellValue = ItemSellValue;
        }

        public void Apply(ICustomItemProperty variation) 
        {
            // Must be given an EconomicsDefinition, because the as cast yields null for any other
            // type.
            EconomicsDefinition definition = variation as EconomicsDefinition;
            ItemSellValue = definition.ItemSellValue;
        }

        public void ConfigureFromStringDefinition(string definition) 
        {
            // Null or empty input keeps the current value. Only the part before the first '.' is
            // parsed.
            if (string.IsNullOrEmpty(definition)) return;

            string[] splitter = definition.Split('.');
            ItemSellValue = uint.Parse(splitter[0]);
        }

        public ReferencedProperty ToProperty() 
        {
            return new ReferencedProperty(this, typeof(EconomicsDefinition));
        }

        public string GetStringDefinition() 
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ItemSellValue);
            return sb.ToString();
        }
    }
}
