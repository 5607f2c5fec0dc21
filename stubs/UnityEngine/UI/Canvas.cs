// Stand-in for UnityEngine (engine not available here): Canvas, CanvasRenderer, CanvasGroup.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasRenderer : Component
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
