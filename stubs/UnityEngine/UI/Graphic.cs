// Stand-in for Unity's UnityEngine.UI.Graphic: the base of UI elements that would be drawn; it holds its values.
namespace UnityEngine.UI
{
    /// <summary>
    /// A UI element's colour and whether it catches the pointer. Nothing is drawn.
    /// </summary>
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>
        /// Resizes the element to its content; a plain Graphic has no content size.
        /// </summary>
        public virtual void SetNativeSize()
        {
        }
    }
}
