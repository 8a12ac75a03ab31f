/*
 * An item property with no configurable state of its own. Its string definition is always empty,
 * and its methods are virtual so derived world-view types can supply their own configuration.
 */
using System;
using CALVAREN.Serialisation;

namespace CALVAREN.Items.Data
{
    /// <summary>
    /// Wrapper for item world views
    /// </summary>
    [Serializable]
    public class WorldViewDefinition : ICustomItemProperty
    {
        /// <summary>
        /// Redeclares the interface's default Apply as virtual so subclasses can override it.
        /// </summary>
        public virtual void Apply(ICustomItemProperty variation) { }

        public virtual void ConfigureFromStringDefinition(string definition)
        {
        }

        public virtual string GetStringDefinition()
        {
            return string.Empty;
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(WorldViewDefinition));
        }
    }
}
