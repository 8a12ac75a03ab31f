using System;

namespace CALVAREN.Items.Data
{
    /// <summary>
    /// Class for wrapping up different property definitions. Every time an item definition is loaded, the toolkit checks if it contains certain "special" properties like
    /// the ConsumableDefinition or the BuildingElementDefinition. For every property type there must be a ReferencedProperty created upon the loading of the item definition.
    /// This is done with the DefinitionParser static class methods. When a certain property from the ReferencedProperty collection is checked but it does not exist, null will be returned,
    /// on the other hand, if it does exist, the object it wraps will be returned.
    /// </summary>
    [Serializable]
    public class ReferencedProperty
    {
        private ICustomItemProperty _property;
        /// <summary>
        /// Supplied by each ToProperty implementation rather than read from the instance, so it can
        /// differ from the runtime type of the wrapped object.
        /// </summary>
        private Type _propertyType;

        /// <summary>
        /// The wrapped property
        /// </summary>
        public ICustomItemProperty CustomItemProperty
        {
            get => _property;
            private set => _property = value;
        }

        /// <summary>
        /// Property wrapper type
        /// </summary>
        public Type PropertyType
        {
            get => _propertyType;
            private set => _propertyType = value;
        }

        /// <summary>
        /// Both values are set only here because the setters are private; the wrapped object itself
        /// can still change.
        /// </summary>
        public ReferencedProperty(ICustomItemProperty customItemProperty, Type propertyType)
        {
            CustomItemProperty = customItemProperty;
            PropertyType = propertyType;
        }
    }
}
