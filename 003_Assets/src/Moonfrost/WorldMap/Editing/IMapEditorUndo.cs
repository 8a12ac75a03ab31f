/*
 * Single call that registers a map undo entry with the editor.
 */
namespace Moonfrost.WorldMap.Editing
{
    public interface IMapEditorUndo
    {
        void RegisterMapUndo();
    }
}
