// Stand-in for UnityEngine.CanvasRenderer (UI module): renders nothing.
namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
    }
}
