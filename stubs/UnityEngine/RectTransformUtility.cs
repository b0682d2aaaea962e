// Stand-in for the Unity engine: RectTransformUtility; UI world units are screen pixels, so the camera is not needed.
namespace UnityEngine
{
    /// <summary>Screen-point tests against UI rectangles (UI world position = screen pixels).</summary>
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return rect.rect.Contains(new Vector2(p.x, p.y));
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}
