/*
 * Configures the Addressables-backed base loader for NPC definitions. It passes this folder path,
 * a name template with one format slot, the NPC label and 20.
 */
using Moonfrost.PlayerData;

using NPCDefinition = Moonfrost.NPCDefinition;

namespace Moonfrost.Creatures.Data
{
    public class NPCSODataLoader : AddressablesSODataLoader<NPCDefinition, string>, INPCDataLoader
    {
        public const string DEFAULT_PATH = "Moonfrost/Moonfrost.NPCDefinition/";

        public const string DEFAULT_TEMPLATE = "{0}_NPC";

        public const string DEFAULT_LABEL = "NPC";

        public NPCSODataLoader() : base(DEFAULT_PATH, DEFAULT_TEMPLATE, DEFAULT_LABEL, 20) { }
    }
}
