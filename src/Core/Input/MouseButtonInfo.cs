namespace Core.Input
{
    /// <summary>
    /// A pressed mouse button (0 the left one).
    /// </summary>
    public class MouseButtonInfo : PointerActionInfo
    {
        public int mouseButtonId;
    }
}
