// Stand-in for TextMeshPro's TMPro.TMP_Text and TextMeshProUGUI: a UI text component holding its string and face colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Text with a face colour; the host prints its text as part of the screen.
    /// </summary>
    public class TMP_Text : Graphic
    {
        private string content = "";

        public virtual string text
        {
            get { return content; }
            set { content = value; }
        }

        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
    }

    /// <summary>
    /// A TextMeshPro text on a UI canvas.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
