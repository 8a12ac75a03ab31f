// Stand-in for UnityDebugSheet's cell texts (main text and sub text).
namespace UnityDebugSheet.Runtime.Core.Scripts.DefaultImpl.Cells
{
    public sealed class CellTextsModel
    {
        public string Text { get; set; }

        public string SubText { get; set; }
    }
}
