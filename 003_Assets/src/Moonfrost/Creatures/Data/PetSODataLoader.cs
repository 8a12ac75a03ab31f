/*
 * Configures the Addressables-backed base loader for pet definitions with this path, a one-slot
 * name template, the Pet label and 20.
 */
namespace Moonfrost.Creatures.Data
{
    public class PetSODataLoader : AddressablesSODataLoader<PetDefinition, string>, IPetDataLoader
    {
        public const string DEFAULT_PATH = "Moonfrost/Pet/";

        public const string DEFAULT_TEMPLATE = "{0}_Pet";

        public const string DEFAULT_LABEL = "Pet";

        public PetSODataLoader() : base(DEFAULT_PATH, DEFAULT_TEMPLATE, DEFAULT_LABEL, 20) { }
    }
}
