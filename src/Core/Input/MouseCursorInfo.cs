namespace Core.Input
{
    /// <summary>
    /// The mouse cursor with no button pressed.
    /// </summary>
    public class MouseCursorInfo : PointerInfo
    {
    }
}
