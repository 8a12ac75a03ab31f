using System;

namespace MFAttributes
{
    /// <summary>
    /// Add to a StaticData class to dictate how that StaticData class should be grouped.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,
        Inherited = false, AllowMultiple = false)]
    public class StaticDataGroupAttribute : Attribute
    {
        public StaticDataGroupAttribute(string dataClass, bool addressable = true, string labelOverride = null)
        {
            m_dataClass = dataClass;
            m_addressable = addressable;
            LabelOverride = labelOverride;
        }

        private string m_dataClass;

        private bool m_addressable;

        public string LabelOverride { get; }

        public string DataClass => m_dataClass;

        /// <summary>
        /// True if Addressables is used to load in this data type.
        /// </summary>
        public bool Addressable => m_addressable;

        public string GetAddressablePath(string id)
        {
            // Spaces are stripped from the whole path, id included. For example, data class "Crop
            // Seed" with id "a b" gives ".../CropSeed/ab_CropSeed".
            return $"Moonfrost/{m_dataClass}/{id}_{m_dataClass}".Replace(" ", "");
        }
    }
}
