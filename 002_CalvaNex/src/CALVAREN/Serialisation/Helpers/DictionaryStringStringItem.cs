using System;

namespace CALVAREN.Serialisation.Helpers
{
    [Serializable]
    public class DictionaryStringStringItem
    {
        public string key;
        public string value;

        /// <summary>
        /// The parameter names match the field names, so Newtonsoft can bind them through this
        /// constructor when deserializing.
        /// </summary>
        public DictionaryStringStringItem(string key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
