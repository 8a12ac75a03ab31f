/*
 * Item property with no fields of its own. Its string definition is its Json.NET JSON encoded as
 * UTF-8 Base64. Apply, configuring and ApplyWallDefinition do nothing here and are virtual, so
 * decoding is left to subclasses through the protected DecodeFrom64.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class WallDefinition : ICustomItemProperty
    {
        public virtual void Apply(ICustomItemProperty variation)
        {
        }

        public string GetStringDefinition()
        {
            var json = JsonConvert.SerializeObject(this);
            return EncodeTo64(json);
        }

        public virtual void ConfigureFromStringDefinition(string definition)
        {
        }

        protected virtual void ApplyWallDefinition(WallDefinition wallDefinition)
        {
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(WallDefinition));
        }

        private string EncodeTo64(string toEncode)
        {
            byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(toEncode);
            string returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
            return returnValue;
        }

        /// <summary>
        /// Reverses EncodeTo64, and throws on text that is not valid Base64.
        /// </summary>
        protected string DecodeFrom64(string encoded)
        {
            byte[] encodedDataAsBytes = System.Convert.FromBase64String(encoded);
            string decodedData = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
            return decodedData;
        }
    }
}
