/*
 * Configures the Addressables-backed base loader for creature definitions with this path, a
 * one-slot name template, the label and 20.
 */
namespace Moonfrost.Creatures.Data
{
    public class CreatureSODataLoader : AddressablesSODataLoader<CreatureDefinition, string>, ICreatureDataLoader
    {
        public const string DEFAULT_PATH = "Moonfrost/Creature/";

        public const string DEFAULT_TEMPLATE = "{0}_Creature";

        public const string DEFAULT_LABEL = "Creature";

        public CreatureSODataLoader() : base(DEFAULT_PATH, DEFAULT_TEMPLATE, DEFAULT_LABEL, 20) { }
    }
}
