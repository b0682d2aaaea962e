// Stand-in for Unity's UnityEngine.GUI, GUIStyle and GUIStyleState: immediate-mode labels, recorded instead of drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// OnGUI drawing. Label records its text in labels, which the host prints and empties each frame
    /// with ClearLabels.
    /// </summary>
    public static class GUI
    {
        /// <summary>
        /// The visible labels given since the last ClearLabels, in order.
        /// </summary>
        public static readonly List<string> labels = new List<string>();

        /// <summary>
        /// Records the text unless its style's text colour is fully transparent (an invisible label).
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (style == null || style.normal.textColor.a > 0f)
            {
                labels.Add(text);
            }
        }

        /// <summary>
        /// Called by the host at the start of each frame's OnGUI pass.
        /// </summary>
        public static void ClearLabels()
        {
            labels.Clear();
        }
    }

    /// <summary>
    /// How GUI text looks: font size and the normal state's colours.
    /// </summary>
    public class GUIStyle
    {
        public int fontSize { get; set; }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    /// <summary>
    /// The background and text colour of one GUIStyle state.
    /// </summary>
    public class GUIStyleState
    {
        public Texture2D background { get; set; }

        public Color textColor { get; set; } = Color.black;
    }
}
