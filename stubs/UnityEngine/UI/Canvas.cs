// Stand-in for UnityEngine (engine not available here): Canvas, CanvasRenderer.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasRenderer : Component
    {
    }
}
