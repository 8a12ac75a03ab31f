/*
 * Keeps an item's extra properties in a dictionary keyed by string. Each entry is a
 * ReferencedProperty that pairs an ICustomItemProperty with its Type. Entries come in through
 * SetProperty, PopulateReferencedProps (from ElementWrapper arrays) or DeserializeCustom (from
 * text), and go out through GetReferencedPropertyArray or SerializeCustom. In the text form, '&'
 * separates entries and ';' separates the key, the type's full name and the property's own string
 * definition. DeserializeCustom rebuilds each property by resolving the type name, creating an
 * instance and letting it configure itself from its definition.
 */
using CALVAREN.Serialisation;
using System;
using System.Collections.Generic;
using System.Text;
using Cysharp.Threading.Tasks;

namespace CALVAREN.Items.Data
{
    public class AdditionalData : ICustomSerializable, ICustomDeserializable
    {
        /// <summary>
        /// Separates whole entries in the serialized text. DeserializeCustom splits on the same
        /// character, written there as a literal.
        /// </summary>
        private const char PROPERTY_SPLITTER = '&';
        private const char PROPERTY_SERIALIZATION_SPLITTER = ';';
        private Dictionary<string, ReferencedProperty> _properties = new Dictionary<string, ReferencedProperty>();


        public AdditionalData()
        {
            
        }

        /// <summary>
        /// Returns null rather than throwing when the key is absent.
        /// </summary>
        public ReferencedProperty GetProperty(string key)
        {
            if (!_properties.ContainsKey(key))
                return null;

            return _properties[key];
        }

        /// <summary>
        /// Removing first lets AddProperty's duplicate check pass, so the new value replaces any
        /// old one.
        /// </summary>
        public void SetProperty(string key, ReferencedProperty customProperty)
        {
            if (_properties.ContainsKey(key))
                RemoveProperty(key);
            
            AddProperty(key, customProperty);
        }

        /// <summary>
        /// Builds one wrapper per entry, in the dictionary's enumeration order, carrying the
        /// property, its type and its key.
        /// </summary>
        public ElementWrapper[] GetReferencedPropertyArray()
        {
            ElementWrapper[] elements = new ElementWrapper[_properties.Count];

            int currentIndex = 0;
            foreach (KeyValuePair<string, ReferencedProperty> pair in _properties)
            {
                elements[currentIndex] =
                    new ElementWrapper(pair.Value.CustomItemProperty, pair.Value.PropertyType, pair.Key);
                currentIndex++;
            }

            return elements;
        }

        /// <summary>
        /// Uses Dictionary.Add, so a key that is already present throws instead of replacing.
        /// </summary>
        public void PopulateReferencedProps(ElementWrapper[] wrappers)
        {
            foreach (ElementWrapper wrapper in wrappers)
            {
                _properties.Add(wrapper.key, new ReferencedProperty(wrapper.element, DefinitionTypeResolver.GetType(wrapper.typeName)));
            }
        }

        /// <summary>
        /// Awaits each property in turn, so one finishes before the next starts.
        /// </summary>
        public async UniTask Unfold()
        {
            foreach (var rawProperty in _properties)
            {
                await rawProperty.Value.CustomItemProperty.Unfold();
            }
        }

        public void RemoveProperty(string key)
        {
            _properties.Remove(key);
        }

        /// <summary>
        /// A duplicate key is logged and ignored, and the existing value is kept.
        /// </summary>
        private void AddProperty(string key, ReferencedProperty customProperty)
        {
            if (_properties.ContainsKey(key))
            {
                Logger.LogError("Property Already Defined for this AdditionalData, make sure to add that only once");
                return;
            }
            
            _properties.Add(key, customProperty);
        }

        /// <summary>
        /// Example: key "charge", type full name N and definition "10.2" give "charge;N;10.2", and
        /// the next entry follows after '&amp;'.
        /// </summary>
        public string SerializeCustom()
        {
            StringBuilder sb = new StringBuilder();
            
            foreach (var kp in _properties)
            {
                sb.Append($"{kp.Key}{PROPERTY_SERIALIZATION_SPLITTER}");
                sb.Append($"{kp.Value.PropertyType.FullName}{PROPERTY_SERIALIZATION_SPLITTER}");
                sb.Append($"{kp.Value.CustomItemProperty.GetStringDefinition()}{PROPERTY_SPLITTER}");
            }

            // Drops the trailing '&'. An empty dictionary gives an empty string.
            if (sb.Length > 0)
                sb.Remove(sb.Length-1,1);
                
                        
                return sb.ToString();
        }

        public void DeserializeCustom(string data)
        {
            // Null or empty input adds nothing. Every entry needs three ';' parts, and keys
            // already present make Add throw.
            if (string.IsNullOrEmpty(data))
                return;
            
            var settingsDeserialized = data.Split('&');

            foreach (var str in settingsDeserialized)
            {
                var details = str.Split(';');

                string key = details[0];
                Type rawType = ResolveType(details[1]);
                // The resolved type needs a public parameterless constructor and must implement
                // ICustomItemProperty.
                ICustomItemProperty cip = (ICustomItemProperty)Activator.CreateInstance(rawType);
                cip.ConfigureFromStringDefinition(details[2]);
                _properties.Add(key, new ReferencedProperty(cip, rawType));
            }
        }

        /// <summary>
        /// Type.GetType finds only bare names in the calling assembly or core library, so every
        /// loaded assembly is searched next. Returns null if no assembly has the name.
        /// </summary>
        private static Type ResolveType(string fullName)
        {
            Type type = Type.GetType(fullName);
            if (type != null)
                return type;

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName);
                if (type != null)
                    return type;
            }

            return null;
        }
    }
}
