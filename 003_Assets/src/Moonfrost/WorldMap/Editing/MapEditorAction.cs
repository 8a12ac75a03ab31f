/*
 * Common base type for the map editor's move actions; it declares no members.
 */
namespace Moonfrost.WorldMap.Editing
{
    public abstract class MapEditorAction
    {
    }
}
