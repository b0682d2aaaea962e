// Stand-in for Unity's UnityEngine.UI.GridLayoutGroup: holds its column count; nothing is laid out.
namespace UnityEngine.UI
{
    /// <summary>
    /// A grid of child UI elements with a fixed number of columns.
    /// </summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        public int constraintCount { get; set; } = 2;
    }
}
