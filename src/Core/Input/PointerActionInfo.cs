namespace Core.Input
{
    /// <summary>
    /// A pointer that is pressed: a mouse button or a touch.
    /// </summary>
    public class PointerActionInfo : PointerInfo
    {
    }
}
