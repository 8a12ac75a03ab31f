namespace Moonfrost.WorldMap.Editing
{
    /// <summary>
    /// Base for editor tools. Input handlers default to no-ops, so subclasses override only the
    /// ones they use.
    /// </summary>
    public abstract class MapEditorTool
    {
        protected IMapEditorUndo _mapUndo;

        public MapEditorTool(IMapEditorUndo _mapUndo)
        {
            this._mapUndo = _mapUndo;
        }

        /// <summary>
        /// Input down action.
        /// </summary>
        public virtual void ExecuteOnDown()
        {
        }

        /// <summary>
        /// Input release action.
        /// </summary>
        public virtual void ExecuteOnUp()
        {
        }

        /// <summary>
        /// SHIFT+down action.
        /// </summary>
        public virtual void ExecuteOnShiftDown()
        {
        }

        /// <summary>
        /// SHIFT+up action.
        /// </summary>
        public virtual void ExecuteOnShiftUp()
        {
        }

        protected void RegisterMapUndo()
        {
            // The undo may be null, in which case nothing is registered.
            _mapUndo?.RegisterMapUndo();
        }
    }
}
