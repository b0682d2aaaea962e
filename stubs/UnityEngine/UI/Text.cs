// Stand-in for Unity's UnityEngine.UI.Text: a UI label holding its string.
namespace UnityEngine.UI
{
    /// <summary>
    /// A UI label; the host prints its text as part of the screen.
    /// </summary>
    public class Text : Graphic
    {
        private string content = "";

        public virtual string text
        {
            get { return content; }
            set { content = value; }
        }
    }
}
