/*
 * Defines a type with no fields and a constructor that does nothing.
 */
namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeStructureSelector
    {
        public BuildModeStructureSelector()
        {

        }
    }
}
