using UnityEngine;

namespace Core.Input
{
    /// <summary>
    /// Where a pointer (mouse or touch) is on the screen, in pixels, and how it moved last frame.
    /// </summary>
    public abstract class PointerInfo
    {
        public Vector2 currentPosition;

        public Vector2 previousPosition;

        public Vector2 delta;

        /// <summary>
        /// The press began over the UI.
        /// </summary>
        public bool startedOverUI;
    }
}
