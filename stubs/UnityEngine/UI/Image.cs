// Stand-in for Unity's UnityEngine.UI.Image: a UI sprite with a fill amount, held as values.
namespace UnityEngine.UI
{
    /// <summary>
    /// Shows a sprite (by name, as the host prints it); fillAmount runs from 0 to 1.
    /// </summary>
    public class Image : Graphic
    {
        private float fill = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }
}
