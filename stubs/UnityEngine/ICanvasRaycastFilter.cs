// Stand-in for Unity's UnityEngine.ICanvasRaycastFilter: lets a UI element decide where it takes the pointer.
namespace UnityEngine
{
    /// <summary>
    /// Implemented by UI components that accept or let through the pointer at a screen point.
    /// </summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
