// Stand-in for UnityDebugSheet.Runtime.Core.Scripts.DefaultImpl.Cells.LabelCellModel.
namespace UnityDebugSheet.Runtime.Core.Scripts.DefaultImpl.Cells
{
    /// <summary>
    /// The constructor ignores useSubTextOrIcon.
    /// </summary>
    public sealed class LabelCellModel
    {
        public LabelCellModel(bool useSubTextOrIcon)
        {
        }

        public CellTextsModel CellTexts { get; } = new CellTextsModel();
    }
}
