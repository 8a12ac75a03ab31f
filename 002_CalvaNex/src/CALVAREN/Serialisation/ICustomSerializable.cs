using Newtonsoft.Json;

namespace CALVAREN.Serialisation
{
    /// <summary>
    /// If you have a more complex type to serialize and want more control over how it's serialized and deserialized, then use this
    /// </summary>
    public interface ICustomSerializable
    {

        /// <summary>
        /// By default this returns an empty string. The default is only reachable through the
        /// interface type unless the class declares its own SerializeCustom.
        /// </summary>
        public string SerializeCustom()
        {
            return string.Empty;

        }

       

    }

   
}
