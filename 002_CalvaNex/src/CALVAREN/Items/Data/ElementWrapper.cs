/*
 * Carries one custom item property through JSON as a type token, a reference key and the
 * property's own JSON body. Before serializing, the token and body are rebuilt from element. After
 * deserializing, the token is resolved through DefinitionTypeResolver and the body is parsed into
 * that type, which fills element again. Because element is marked NonSerialized, it travels only
 * inside body.
 */
using System;
using Newtonsoft.Json;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class ElementWrapper
    {
        public string typeName;
        public string key;
        public string body;
        [NonSerialized] public ICustomItemProperty element;

        /// <summary>
        /// Creates a blank wrapper
        /// </summary>
        [JsonConstructor]
        public ElementWrapper()
        {
        }

        /// <summary>
        /// Creates a wrapper for a property
        /// </summary>
        /// <param name="prop">Wrapped object</param>
        /// <param name="type">Wrapped object type</param>
        /// <param name="key">Reference key</param>
        public ElementWrapper(ICustomItemProperty prop, Type type, string key)
        {
            typeName = type.FullName;
            this.key = key;
            element = prop;
        }

        [System.Runtime.Serialization.OnDeserialized]
        public void OnAfterDeserialize(System.Runtime.Serialization.StreamingContext streamingContext)
        {
            var type = DefinitionTypeResolver.GetType(typeName.Trim());
            element = null;
            // An unknown token, or a type that does not implement ICustomItemProperty, aborts the
            // whole deserialization with JsonSerializationException instead of leaving a null
            // element.
            if (type == null || !typeof(ICustomItemProperty).IsAssignableFrom(type))
            {
                throw new JsonSerializationException($"Unsupported item property type '{typeName}'.");
            }
            // Metadata properties in the body are ignored, so a $type entry there cannot change
            // the target type. Missing members and default values are also skipped.
            element = (ICustomItemProperty) JsonConvert.DeserializeObject(body, type,
                new JsonSerializerSettings
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    CheckAdditionalContent = false,
                    MetadataPropertyHandling = MetadataPropertyHandling.Ignore
                });
        }

        [System.Runtime.Serialization.OnSerializing]
        public void OnBeforeSerialize(System.Runtime.Serialization.StreamingContext streamingContext)
        {
            // The token from GetName replaces the FullName set by the constructor, so types
            // registered in the resolver are written under their registered key.
            typeName = DefinitionTypeResolver.GetName(element.GetType());
            body = JsonConvert.SerializeObject(element);
        }
    }
}
